/*
 * Shows one line of advice at a time at the bottom of the screen, reading the lines from a text
 * file and moving to the next line every 800 updates. Init has to run before Update because it
 * creates the text overlay and loads the lines.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    /// <summary>
    /// Class for managing bottom-of-the-screen tutorial text - advice, basically.
    /// </summary>
    public class Tutorial
    {
        private int TimeToNextAdviceString = 0;
        private int CurrentAdviceID = 0;
        private MIRELIX.TextOverlayElement TutorialText;
        /// <summary>
        /// Getter/setter for whether this is visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }
        private bool visible = false;
        private System.Collections.ArrayList Advice;


        public Tutorial()
        {
        }

        public void Init()
        {
            TutorialText = MIRELIX.Tanarec.Instance.CreateTextAreaOverlay("", Microsoft.Xna.Framework.Graphics.Color.Tomato, 8, 8);
            TutorialText.X = 0.01f;
            TutorialText.Y = 0.96f;
            TutorialText.Scale = 0.6f;
            Advice = MIRELIX.SettingsReader.Instance.LoadFromTextFile("Content/UI/InGame/tutorial.txt");
            // A timer of zero makes the first Update show the first line at once.
            TimeToNextAdviceString = 0;
        }

        public void Update()
        {
            TimeToNextAdviceString -= 1;
            if (TimeToNextAdviceString <= 0)
            {
                TutorialText.Text = (string)(Advice[CurrentAdviceID]);
                TimeToNextAdviceString = 800;
                CurrentAdviceID += 1;
                // The modulo wraps the index back to zero after the last line, so the advice
                // repeats without end.
                CurrentAdviceID %= Advice.Count;
            }
        }

        /// <summary>
        /// Remove it when we close down
        /// </summary>
        public void Terminate()
        {
            MIRELIX.Tanarec.Instance.DestroyOverlay(TutorialText);
        }

    }
}
