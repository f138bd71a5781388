/*
 * Runs an in-battle overlay menu with two hit rectangles, Quit and Continue, in 0–1 screen
 * fractions. Init builds the overlays and buttons and then hides the menu. Update remembers the
 * hovered button's name, and MouseClick acts on that remembered name when a click lands inside any
 * button. Terminate destroys both overlays.
 */
namespace MIRELIX
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Graphics;

    public class inGameMenu
    {
        public bool IsVisible = true;

        public OverlayElement BackPanel;
        public OverlayElement Selector;
        /// <summary>
        /// Name of the last button the cursor was over. It is set only by Update and is not cleared
        /// when the cursor leaves.
        /// </summary>
        public string selectedbuttonname = "";

        private LinkedList<JalvazoButton> ButtonList = new LinkedList<JalvazoButton>();
        private int ID = 0;

        public void Show()
        {
            IsVisible = true;
            BackPanel.Visible = true;
            Selector.Visible = true;
        }

        public void Hide()
        {
            IsVisible = false;
            BackPanel.Visible = false;
            Selector.Visible = false;
        }

        public void Init()
        {
            float middle = 0.5f;

            BackPanel = Tanarec.Instance.CreateOverlay("UI/InGame/ingameui", middle - 0.2f, 0.2f, 0.4f, 0.6f, 9, SpriteBlendMode.AlphaBlend, false);
            // Starts at -1,-1, outside every button, so the first hover always differs from this
            // position and moves the selector.
            Selector = Tanarec.Instance.CreateOverlay("UI/InGame/buttonok3", -1, -1, 0.05f, 0.07f, 9, SpriteBlendMode.AlphaBlend, false);

            JalvazoButton aButton = new JalvazoButton();
            aButton.ButtonName = "Quit";
            aButton.left = 0.45f;
            aButton.right = 0.55f;
            aButton.top = 0.6f;
            aButton.bottom = 0.64f;
            ButtonList.AddLast(aButton);

            aButton = new JalvazoButton();
            aButton.ButtonName = "Continue";
            aButton.left = 0.45f;
            aButton.right = 0.55f;
            aButton.top = 0.69f;
            aButton.bottom = 0.72f;
            ButtonList.AddLast(aButton);

            selectedbuttonname = "";

            Hide();
        }

        public void Update(float mousex, float mousey)
        {
            if (!IsVisible) return;
            foreach (JalvazoButton aButton in ButtonList)
            {
                if (Cleanbox.Within(mousex, mousey, aButton.left, aButton.top, aButton.right, aButton.bottom))
                {
                    // The selector sits 0.02 left of the button's right edge at its top; for Quit
                    // that gives 0.53, 0.6.
                    float selx = aButton.right - 0.02f;
                    float sely = aButton.top;

                    // The check runs only when the cursor reaches a new button, so the sound plays
                    // once per hover instead of every update.
                    if (!(Selector.X == selx && Selector.Y == sely))
                    {
                        Selector.X = selx;
                        Selector.Y = sely;
                        SoundManager.Instance.Play("UISelected");

                        selectedbuttonname = aButton.ButtonName;
                    }

                    break;
                }
            }
        }

        public bool MouseClick(float mousex, float mousey)
        {
            if (!IsVisible) return false;
            
            foreach (JalvazoButton aButton in ButtonList)
            {
                if (Cleanbox.Within(mousex, mousey, aButton.left, aButton.top, aButton.right, aButton.bottom))
                {

                    // The action comes from the name recorded by Update, not from the button hit
                    // here.
                    if (selectedbuttonname == "Continue")
                        Hide();

                    if (selectedbuttonname == "Quit")
                    {
                        SkirmishMenuGameState resultsstate = new SkirmishMenuGameState(Tanarec.Instance);
                        resultsstate.startupstate = "UI/Menus/ResultsMenu.txt";
                        Tanarec.Instance.CurrentGameState.ChangeGameState(resultsstate);
                    }
                    SoundManager.Instance.Play("UIClicked");
                    // Any hit on a button reports the click as used, even if no action ran.
                    return true;
                }
            }

            return false;
        }

        public void Terminate()
        {
            Tanarec.Instance.DestroyOverlay(BackPanel);
            Tanarec.Instance.DestroyOverlay(Selector);

            ButtonList.Clear();
        }
    }
}
