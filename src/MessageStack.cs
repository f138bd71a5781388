using System;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    /// <summary>
    /// The area where you can see messages, like what is being built, and so on.
    /// </summary>
    public class MessageStack
    {
        /// <summary>
        /// Only slots 0 to 3 are read or written; slot 0 holds the newest message.
        /// </summary>
        private String[] Messages = new String[5];
        private TextOverlayElement MessageListing;
        private OverlayElement Greybox;

        /// <summary>
        /// Initialise the message stack.
        /// </summary>
        public MessageStack()
        {
        }

        public void Init()
        {
            MessageListing = MIRELIX.Tanarec.Instance.CreateTextAreaOverlay("", Microsoft.Xna.Framework.Graphics.Color.White, 8, 8);
            Greybox = MIRELIX.Tanarec.Instance.CreateOverlay("UI/InGame/Greybox", 0f, 0.79f, 0.70f, 0.30f, 6, SpriteBlendMode.AlphaBlend, false);
            MessageListing.X = 0.02f;
            MessageListing.Y = 0.84f;
            MessageListing.Scale = 0.7f;
            // Four empty lines keep the listing four rows tall from the very first message.
            for (int x=0;x<4;x++)
            {
                Messages[x] = "";
            }

            MessageListing.Text = "";

            AddMessage("Capture and hold 7 forts to win.");
        }


        /// <summary>
        /// Remove it when we close down
        /// </summary>
        public void Terminate()
        {
            for (int x = 0; x < 4; x++)
            {
                Messages[x] = "";
            }
            MIRELIX.Tanarec.Instance.DestroyOverlay(MessageListing);
            MIRELIX.Tanarec.Instance.DestroyOverlay(Greybox);
        }

        /// <summary>
        /// Add a new message
        /// </summary>
        /// <param name="newmessage">New message</param>
        public void AddMessage(String newmessage)
        {
            // Shift every message down one slot so slot 0 is free; the message in slot 3 is
            // dropped.
            for (int i = 3; i >= 1; i--)
            {
                Messages[i] = Messages[i - 1];
            }
            Messages[0] = newmessage;

            MessageListing.Text = "";
            // Rebuild oldest first so the newest message sits on the bottom row. After adding A to
            // E, the rows read B, C, D, E.
            for (int i = 3; i >= 0; i--)
            {
                MessageListing.Text += Messages[i] + "\n";
            }
        }
    }
}
