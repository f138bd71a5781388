/*
 * Runs menu screens read from text files. Load takes a background overlay name from the first line
 * and one button from each later line, each with a rectangle in screen fractions and either a
 * command in angle brackets or another screen file to open. Mouse hover, arrow keys and the D-pad
 * select a button and move a single marker overlay. A click, Enter or A calls ButtonHit, which
 * tries the command and otherwise loads the button's file. Each loaded screen name is stacked so
 * Back and B return to earlier ones. Init must run before Load, because Load moves the marker that
 * Init creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MIRELIX
{
    /// <summary>
    /// Single shared instance reached through Instance; the private constructor keeps other code
    /// from making more.
    /// </summary>
    public class JalvazoUIManager
    {
        private static readonly JalvazoUIManager instance = new JalvazoUIManager();

        /// <summary>
        /// Empty until the first Load completes, and cleared again before a Back reload.
        /// </summary>
        private string currentScreenName = "";
        /// <summary>
        /// History of loaded screen files; Back/B pops it to return, and that reload pushes
        /// nothing, so repeated Backs walk further back.
        /// </summary>
        private Stack<string> previousScreenName = new Stack<string>();
        /// <summary>
        /// Background overlay for the current screen, destroyed and recreated on each Load.
        /// </summary>
        private OverlayElement CurrentScreen = null;

        public List<JalvazoButton> ButtonList = new List<JalvazoButton>();

        /// <summary>
        /// Null after every Load until hover or a key picks a button, so Enter and A do nothing
        /// right after a screen opens.
        /// </summary>
        private JalvazoButton selectedButton = null;
        
        /// <summary>
        /// Score text, present only while the results screen is loaded.
        /// </summary>
        private TextOverlayElement results;
        private OverlayElement selectionIndicator;

        private JalvazoUIManager() { }

        public static JalvazoUIManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void Load(string filename)
        {
            // Parks the marker at (-1, -1), outside the 0 to 1 range the buttons use, until a
            // button is selected.
            selectionIndicator.X = -1f;
            selectionIndicator.Y = -1f;
            selectedButton = null;

            // The en-US culture makes float.Parse read '.' as the decimal point whatever the
            // machine's regional settings.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            // Any failure inside, such as a missing file or a bad number, is printed to the
            // console and swallowed. Whatever was changed before the failure stays changed.
            try
            {
                string line;
                List<JalvazoButton> newButtons = new List<JalvazoButton>();
                using System.IO.StreamReader file = new System.IO.StreamReader("Content/" + filename);
                string skinname = file.ReadLine();
                // The background is swapped before any button line is read, but ButtonList is
                // swapped only after the whole file parses. A bad line later therefore leaves the
                // new background with the old buttons.
                if (CurrentScreen != null)
                    Tanarec.Instance.DestroyOverlay(CurrentScreen);
                CurrentScreen = Tanarec.Instance.CreateOverlay(skinname, 0, 0, 1, 1, 1);
                while ((line = file.ReadLine()) != null)
                {
                    // Skip comment lines
                    if (line.StartsWith("//"))
                        continue;

                    // A single space separates fields, so double spaces yield empty fields and
                    // break the parse; blank or short lines of fewer than six fields are skipped.
                    string[] elements = line.Split(' ');
                    // Example line: "play 0.1 0.2 0.3 0.4 <startgame> menu_play" gives the name
                    // play, the rectangle from 0.1, 0.2 to 0.3, 0.4, the Command startgame and one
                    // skin.
                    if (elements.Length < 6)
                        continue;

                    JalvazoButton button = new JalvazoButton();
                    button.ButtonName = elements[0];
                    // float.Parse throws FormatException on a non-number, which aborts the whole
                    // load through the catch.
                    button.left = float.Parse(elements[1], ci);
                    button.top = float.Parse(elements[2], ci);
                    button.right = float.Parse(elements[3], ci);
                    button.bottom = float.Parse(elements[4], ci);

                    // detect command call (start/end with <>...)
                    if (elements[5].Contains("<"))
                    {
                        // Only a '<' is checked for, and then every '<' and '>' is stripped, so
                        // "<play>" becomes the command play.
                        elements[5] = elements[5].Replace("<", "");
                        elements[5] = elements[5].Replace(">", "");
                        button.Command = elements[5];
                    }
                    else
                    {
                        // Without a '<' the field is taken as a screen file for ButtonHit to load,
                        // and Command stays null.
                        button.fileToCall = elements[5];
                    }

                    // The remaining fields are skin names. The placeholder noSkin is skipped, so a
                    // line ending in noSkin gets no skin and keeps the rectangle from the file.
                    for (int i = 6; i < elements.Length; i++)
                    {
                        if (elements[i] != "noSkin")
                        {
                            button.skins.Add(elements[i]);
                        }
                    }

                    newButtons.Add(button);
                    // When there is a skin, switchSkin creates its overlay and replaces right and
                    // bottom with values computed from the overlay size.
                    button.switchSkin();
                }

                // Old button overlays are destroyed only after the new file has been read in full.
                foreach (JalvazoButton button in ButtonList)
                    button.Terminate();
                ButtonList.Clear();
                ButtonList = newButtons;

                selectedButton = null;

                // The empty name marks the first screen ever loaded, which has nothing to go back
                // to, and a screen returned to with Back, which is already in the history.
                if (currentScreenName != "")
                {
                    previousScreenName.Push(currentScreenName);
                }
                currentScreenName = filename;

                if (results != null)
                {
                    Tanarec.Instance.DestroyOverlay(results);
                    results = null;
                }

                // The results screen is recognised by this exact path only.
                if (filename == "UI/Menus/ResultsMenu.txt")
                {
                    results = Tanarec.Instance.CreateTextAreaOverlay("", "wolfsrain", new Color(1, 1, 1), 9, 9);
                    results.Scale = 0.8f;
                    results.SetScreenPosition(0.0625f, 0.2226563f);
                    string additional = "";
                    float player0Stat = 0;
                    float player1Stat = 0;

                    // Each side scores its own units built plus 2 per base built, plus 2 per unit
                    // and 10 per base the other side lost. Example: 10 units built, 4 enemy units
                    // lost, 2 bases built and 1 enemy base lost give 10 + 8 + 4 + 10 = 32.
                    player0Stat += Global.PlayerController[0].PlayerStatistics.UnitsBuilt;
                    player0Stat += (Global.PlayerController[1].PlayerStatistics.UnitsLost) * 2;
                    player0Stat += Global.PlayerController[0].PlayerStatistics.BasesBuilt * 2;
                    player0Stat += (Global.PlayerController[1].PlayerStatistics.BasesLost) * 10;

                    player1Stat += Global.PlayerController[1].PlayerStatistics.UnitsBuilt;
                    player1Stat += (Global.PlayerController[0].PlayerStatistics.UnitsLost) * 2;
                    player1Stat += Global.PlayerController[1].PlayerStatistics.BasesBuilt * 2;
                    player1Stat += (Global.PlayerController[0].PlayerStatistics.BasesLost) * 10;
                    
                    TimeSpan warDuration = (DateTime.Now - GameStatistics.StartGameTime);
                    // TotalHours is truncated to whole hours, and the minutes and seconds are
                    // taken modulo 60. For example, 3725 seconds shows as 1 hours, 2 minutes, 5
                    // seconds.
                    additional = "War duration: " + (int)warDuration.TotalHours + " hours, " +
                                (int)warDuration.TotalMinutes % 60 + " minutes, " + (int)warDuration.TotalSeconds % 60
                                + " seconds\n\n";
                    string headerStats = "                             Units raised     Units Lost     Forts established   Forts Lost      Total Score\n\n";
                    string player0 = "Azure Arrows   (Blue)          " + Global.PlayerController[0].PlayerStatistics.UnitsBuilt + "                   "
                            + Global.PlayerController[0].PlayerStatistics.UnitsLost + "              " + Global.PlayerController[0].PlayerStatistics.BasesBuilt +
                            "                  " + Global.PlayerController[0].PlayerStatistics.BasesLost + "              " + player0Stat + "\n";
                    string player1 = "Crimson Cudgels (Red)          " + Global.PlayerController[1].PlayerStatistics.UnitsBuilt + "                   "
                            + Global.PlayerController[1].PlayerStatistics.UnitsLost + "              " + Global.PlayerController[1].PlayerStatistics.BasesBuilt +
                            "                  " + Global.PlayerController[1].PlayerStatistics.BasesLost + "              " + player1Stat + "\n";
                    
                    string gameOverMessage = "";

                    // A side wins with at least 7 more bases built than lost. Red is checked
                    // second, so if both qualify the message is AI VICTORY, and if neither does it
                    // is empty.
                    if ((Global.PlayerController[0].PlayerStatistics.BasesBuilt - Global.PlayerController[0].PlayerStatistics.BasesLost) >= 7)
                        gameOverMessage = "HUMAN VICTORY";
                    if ((Global.PlayerController[1].PlayerStatistics.BasesBuilt - Global.PlayerController[1].PlayerStatistics.BasesLost) >= 7)
                        gameOverMessage = "AI VICTORY";

                    results.Text = gameOverMessage + "\n\n" + headerStats + player0 + player1 + "\n\n\n\n" + additional;
                }
            }
            catch (Exception e)
            {
                // Print the exception to console
                Console.WriteLine(e);
            }
        }

        public void Init()
        {
            // The marker overlay starts at (-1, -1), outside the visible range, the same as after
            // each Load.
            selectionIndicator = Tanarec.Instance.CreateOverlay("UI/InGame/buttonok3", -1, -1, 0.05f, 0.07f, 2, SpriteBlendMode.AlphaBlend, false);
        }

        /// <summary>
        /// Every button under the mouse is selected in list order, so where rectangles overlap the
        /// last one wins. selectButton plays no sound when the marker is already in place.
        /// </summary>
        public void Update()
        {
            Vector2 mousePos = Tanarec.Instance.MousePos;
            
            foreach (JalvazoButton button in ButtonList)
            {
                if (Cleanbox.Within(mousePos.X, mousePos.Y, button.left, button.top, button.right, button.bottom))
                {
                    selectButton(button);
                }
            }
        }

        /// <summary>
        /// Destroys the background, the marker and the buttons' overlays.
        /// </summary>
        public void Terminate()
        {
            Command.clear();

            foreach (JalvazoButton button in ButtonList)
                button.Terminate();
            ButtonList.Clear();
            
            Tanarec.Instance.DestroyOverlay(selectionIndicator);
            Tanarec.Instance.DestroyOverlay(CurrentScreen);

        }

        /// <summary>
        /// Unlike hover, the first button in list order that contains the point wins. The click
        /// sound plays only when some button is hit.
        /// </summary>
        public void MouseClick(float x, float y)
        {
            JalvazoButton pressedButton = null;
            foreach (JalvazoButton button in ButtonList)
            {
                if (Cleanbox.Within(x, y, button.left, button.top, button.right, button.bottom))
                {
                    pressedButton = button;
                    SoundManager.Instance.Play("UIClicked");
                    break; // cannot click in two places at once, so break after we find the first one
                }
            }
            if (pressedButton != null)
                ButtonHit(pressedButton);
        }

        public void KeyReleased(Keys key)
        {
            // Next button with wraparound. IndexOf returns -1 when nothing is selected, so the
            // first press picks index 0; with no buttons there is nothing to select.
            if ((key == Keys.Right || key == Keys.Down) && ButtonList.Count > 0)
            {
                int nextIndex = ButtonList.IndexOf(selectedButton) + 1;
                // Example with 3 buttons: from index 2 the next index is 3, which wraps to 0.
                while (nextIndex > ButtonList.Count - 1)
                    nextIndex -= ButtonList.Count;
                selectButton(ButtonList[nextIndex]);
                return;
            }

            if ((key == Keys.Left || key == Keys.Up) && ButtonList.Count > 0)
            {
                // With nothing selected this gives -2, so with 3 buttons the first press picks
                // index 1. With one button the loop adds twice to reach 0.
                int nextIndex = ButtonList.IndexOf(selectedButton) - 1;
                while (nextIndex < 0)
                    nextIndex += ButtonList.Count;
                selectButton(ButtonList[nextIndex]);
                return;
            }

            if (key == Keys.Enter)
            {
                if (selectedButton != null)
                {
                    SoundManager.Instance.Play("UIClicked");
                    ButtonHit(selectedButton);
                }
                return;
            }

            if (key == Keys.Back)
            {
                // With an empty history, Back is ignored.
                if (previousScreenName.Count > 0)
                {
                    currentScreenName = "";
                    Load(previousScreenName.Pop());
                }
                return;
            }
        }

        /// <summary>
        /// Gamepad counterpart of KeyReleased: the D-pad moves the selection the same way, A acts
        /// as Enter and B acts as Back.
        /// </summary>
        public void ButtonReleased(Buttons button)
        {
            if ((button == Buttons.DPadRight || button == Buttons.DPadDown) && ButtonList.Count > 0)
            {
                int nextIndex = ButtonList.IndexOf(selectedButton) + 1;
                while (nextIndex > ButtonList.Count - 1)
                    nextIndex -= ButtonList.Count;
                selectButton(ButtonList[nextIndex]);
                return;
            }

            if ((button == Buttons.DPadLeft || button == Buttons.DPadUp) && ButtonList.Count > 0)
            {
                int nextIndex = ButtonList.IndexOf(selectedButton) - 1;
                while (nextIndex < 0)
                    nextIndex += ButtonList.Count;
                selectButton(ButtonList[nextIndex]);
                return;
            }

            if (button == Buttons.A)
            {
                if (selectedButton != null)
                {
                    SoundManager.Instance.Play("UIClicked");
                    ButtonHit(selectedButton);
                }
                return;
            }

            if (button == Buttons.B)
            {
                if (previousScreenName.Count > 0)
                {
                    currentScreenName = "";
                    Load(previousScreenName.Pop());
                }
                return;
            }
        }

        /// <summary>
        /// The button's fileToCall is loaded only when Command.call returns false and the button
        /// has a file. The name checks below run afterwards in either case, so a button named
        /// exitgame or startskirmish can also carry a command or a file.
        /// </summary>
        public void ButtonHit(JalvazoButton button)
        {
            Console.WriteLine(button.ButtonName + " clicked.");

            if (!Command.call(button.Command))
                if (button.fileToCall != null)
                    Load(button.fileToCall);

            if (button.ButtonName == "exitgame")
            {
                EVTARO_Game.exitgame = true; // That is not the best way to terminate... we'll see
            }

            if (button.ButtonName == "startskirmish")
            {
                // Sets two controllers with player 0 on the mouse, then switches to a new battle
                // state.
                Global.PlayerControllerCount = 2;
                Global.MouseUsingPlayer = 0;
                Tanarec.Instance.CurrentGameState.ChangeGameState(new BattleGameState(Tanarec.Instance));
            }
        }

        /// <summary>
        /// Places the marker 0.02 in from the button's right edge and 0.01 below its top. The loop
        /// body does not depend on i, so only its first pass can move the marker. The select sound
        /// plays only when the marker actually moves.
        /// </summary>
        private void selectButton(JalvazoButton toSelect)
        {
            selectedButton = toSelect;

            for (int i = 0; i < Global.PlayerControllerCount; i++)
            {
                float x = toSelect.right - 0.02f;
                float y = toSelect.top + 0.01f;
                if (selectionIndicator.X != x || selectionIndicator.Y != y)
                {
                    selectionIndicator.X = x;
                    selectionIndicator.Y = y;
                    SoundManager.Instance.Play("UISelected");
                }
            }
        }

        /// <summary>
        /// Tears the menu down with Terminate before switching to a battle state.
        /// </summary>
        public void startSkirmish()
        {
            Terminate();
            Tanarec.Instance.CurrentGameState.ChangeGameState(new BattleGameState(Tanarec.Instance));
        }
    }

    public class JalvazoButton
    {
        public string ButtonName;
        public string MaterialName;
        /// <summary>
        /// Rectangle in screen fractions, tested by Cleanbox.Within for hover and clicks.
        /// switchSkin may replace right and bottom.
        /// </summary>
        public float left;
        public float top;
        public float right;
        public float bottom;
        /// <summary>
        /// Load sets exactly one of Command and fileToCall for each button.
        /// </summary>
        public string Command;
        public string fileToCall;
        private OverlayElement skin = null;
        private TextOverlayElement label = null;
        public List<string> skins = new List<string>();

        /// <summary>
        /// The overlays are destroyed, but the fields keep their references.
        /// </summary>
        public void Terminate()
        {
            if (label != null) Tanarec.Instance.DestroyOverlay(label);
            if (skin != null) Tanarec.Instance.DestroyOverlay(skin);
        }

        /// <summary>
        /// Toggles a name label: the first call shows it, the next destroys it, and so on.
        /// </summary>
        public bool showName()
        {
            if (label == null)
            {
                label = Tanarec.Instance.CreateTextAreaOverlay(ButtonName, Color.Black, 3, 2);
                label.Scale = 4f;
                label.X = this.left;
                label.Y = this.top;

                return true;
            }
            else
            {
                Tanarec.Instance.DestroyOverlay(label);
                label = null;
                return false;
            }
        }

        /// <summary>
        /// Only the first skin name is used. With UseOriginalSize, the rectangle takes the
        /// overlay's pixel size divided by the screen size in Global. Otherwise the overlay's own
        /// Width and Height are added to left and top.
        /// </summary>
        public void switchSkin()
        {
            if (skins.Count > 0)
            {
                skin = Tanarec.Instance.CreateOverlay(skins[0], left, top, 0.2f, 0.3f, 2, SpriteBlendMode.AlphaBlend, true);
                if (skin.UseOriginalSize)
                {
                    right = left + skin.GetPixelWidth() / Global.ScreenWidth;
                    bottom = top + skin.GetPixelHeight() / Global.ScreenHeight;
                }
                else
                {
                    right = left + skin.Width;
                    bottom = top + skin.Height;
                }
            }
        }
    }
}
