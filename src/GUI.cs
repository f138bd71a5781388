/*
 * Provides a small menu layer: GUI owns lists of clickable buttons and static panels, each drawn
 * as an overlay, and routes mouse, keyboard and gamepad input to them. Buttons are selected by
 * hovering or by stepping through the list with wrap-around, and activating one looks up its
 * command string in the static Command registry and runs the registered delegate. GrButton and
 * UIPanel compute their screen bounds from the overlay they create, and those bounds drive all hit
 * tests. UnitDetailedDisplay reuses UIPanel to show an info box that follows a chosen squad on
 * screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
    public class GUI
    {
        /// <summary>
        /// List order is both the stepping order for keys and pad and the priority order for mouse
        /// hits.
        /// </summary>
        private List<GrButton> buttonList = new List<GrButton>();
        private List<UIPanel> panelList = new List<UIPanel>();
        /// <summary>
        /// Null until something is selected; IndexOf then returns -1, so the first Right or Down
        /// press lands on index 0.
        /// </summary>
        private GrButton selectedButton = null;

        public void Init()
        {
            // Command.addCommand uses Dictionary.Add, so running Init twice without clearing the
            // registry throws on the duplicate "testing" name.
            Command.addCommand(testCommandf, "testing");
        }

        public void testCommandf()
        {
            Console.WriteLine("yay that works");
        }

        public void Update()
        {
            Vector2 MousePosition = Tanarec.Instance.MousePos;
            // The loop does not stop at a hit, so with overlapping buttons the last one in the
            // list under the cursor ends up selected; moving off all buttons leaves the selection
            // as it was.
            foreach (GrButton button in buttonList)
            {
                if (!Cleanbox.Within(MousePosition.X, MousePosition.Y, button.left, button.top, button.right, button.bottom)) { continue; }
                selectButton(button);
            }
        }

        public void Terminate()
        {
            foreach (GrButton button in buttonList)
            {
                button.Terminate();
            }
            foreach (UIPanel panel in panelList)
            {
                panel.Terminate();
            }
            // Lists and selection are reset after the overlays are destroyed, so later navigation
            // starts again from the first button added.
            buttonList.Clear();
            panelList.Clear();
            selectedButton = null;
        }

        public void AddButton(string skinName, float locX, float locY, string command)
        {
            buttonList.Add(new GrButton(skinName, locX, locY, command));
        }

        public void AddPanel(string skinName, float locX, float locY)
        {
            panelList.Add(new UIPanel(skinName, locX, locY));
        }

        public void MouseClick(float x, float y)
        {
            // Unlike hover, a click stops at the first button containing the point, so with
            // overlapping buttons the earliest added one fires.
            foreach (GrButton button in buttonList)
            {
                if (!Cleanbox.Within(x, y, button.left, button.top, button.right, button.bottom)) { continue; }
                ButtonHit(button);
                break;
            }
        }

        /*  Tracking Keyboard Events */
        public void KeyReleased(Keys key)
        {
            if (key == Keys.Right || key == Keys.Down)
            {
                if (buttonList.Count > 0)
                {
                    // Steps forward with wrap-around: with three buttons and index 2 selected,
                    // index 3 becomes 0.
                    int index = buttonList.IndexOf(selectedButton) + 1;
                    if (index > buttonList.Count - 1)
                        index = index - buttonList.Count;
                    selectButton(buttonList[index]);
                }
            }
            else if (key == Keys.Left || key == Keys.Up)
            {
                if (buttonList.Count > 0)
                {
                    // Steps back with wrap-around: with three buttons and index 0 selected, -1
                    // becomes 2.
                    int index = buttonList.IndexOf(selectedButton) - 1;
                    while (index < 0)
                        index = index + buttonList.Count;
                    selectButton(buttonList[index]);
                }
            }
            else if (key == Keys.Enter)
            {
                if (selectedButton != null)
                {
                    ButtonHit(selectedButton);
                }
            }
        }

        /// <summary>
        /// Mirrors KeyReleased for the pad: right stick or D-pad right and down step forward, left
        /// and up step back, and A activates the selection.
        /// </summary>
        public void ButtonReleased(Buttons button)
        {
            if (button == Buttons.RightThumbstickRight || button == Buttons.RightThumbstickDown || button == Buttons.DPadRight || button == Buttons.DPadDown)
            {
                if (buttonList.Count > 0)
                {
                    int index = buttonList.IndexOf(selectedButton) + 1;
                    // index is at most Count here, so the loop subtracts at most once.
                    while (index > buttonList.Count - 1)
                        index = index - buttonList.Count;
                    selectButton(buttonList[index]);
                }
            }
            else if (button == Buttons.RightThumbstickLeft || button == Buttons.RightThumbstickUp || button == Buttons.DPadLeft || button == Buttons.DPadUp)
            {
                if (buttonList.Count > 0)
                {
                    int index = buttonList.IndexOf(selectedButton) - 1;
                    while (index < 0)
                        index = index + buttonList.Count;
                    selectButton(buttonList[index]);
                }
            }
            else if (button == Buttons.A)
            {
                if (selectedButton != null)
                {
                    ButtonHit(selectedButton);
                }
            }
        }

        /// <summary>
        /// The result of Command.call is ignored, so a button whose command is unregistered, null
        /// or empty only logs the click.
        /// </summary>
        public void ButtonHit(GrButton button)
        {
            Console.WriteLine(button.ButtonName + " clicked.");
            Command.call(button.Command);
        }

        private void selectButton(GrButton toSelect)
        {
            // The selection recorded here is what Enter and the A button activate.
            selectedButton = toSelect;
            for (int i = 0; i < Global.PlayerControllerCount; i++)
            {
                float RightX = toSelect.right - 0.02f;
                float RightY = toSelect.top + 0.01f;
            }
        }

    }

    /// <summary>
    /// Clickable rectangle backed by one overlay; left and top come from the constructor, while
    /// right and bottom are derived in loadSkin.
    /// </summary>
    public class GrButton
    {
        public String ButtonName;
        public String MaterialName;

        public float left;
        public float top;
        public float right;
        public float bottom;
        public String Command;
        public String fileToCall;

        /// <summary>
        /// Only skins[0] is used to build the overlay.
        /// </summary>
        public List<String> skins = new List<string>();

        private OverlayElement skin;
        private TextOverlayElement label;

        public GrButton(string skinName, float locX, float locY, string command)
        {
            Command = command;
            skins.Add(skinName);
            left = locX;
            top = locY;
            // Must run after left and top are set, since loadSkin places the overlay there and
            // derives right and bottom from them.
            loadSkin();
        }

        public void Terminate()
        {
            if (label != null)
                Tanarec.Instance.DestroyOverlay(label);
            if (skin != null)
                Tanarec.Instance.DestroyOverlay(skin);
        }

        public void loadSkin()
        {
            if (skins.Count > 0)
            {
                skin = Tanarec.Instance.CreateOverlay(skins[0], left, top, 0.2f, 0.3f, 9, SpriteBlendMode.AlphaBlend, true);
                // With UseOriginalSize the overlay's pixel size is divided by the screen size to
                // give right and bottom in the same screen-relative units as left and top;
                // otherwise the overlay's Width and Height are added directly.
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

    /// <summary>
    /// Same overlay and bounds logic as GrButton but without a command, so GUI draws panels and
    /// never hit-tests them.
    /// </summary>
    public class UIPanel
    {
        public String ButtonName;
        public String MaterialName;

        public float left;
        public float top;
        public float right;
        public float bottom;
        public String Command;
        public String fileToCall;

        public List<String> skins = new List<string>();

        private OverlayElement skin;

        /// <summary>
        /// Leaves skins empty and creates no overlay; UnitDetailedDisplay relies on this and builds
        /// its own overlays in Init.
        /// </summary>
        public UIPanel()
        {
        }

        public UIPanel(string skinName, float locX, float locY)
        {
            skins.Add(skinName);
            left = locX;
            top = locY;
            loadSkin();
        }

        public void Terminate()
        {
            if (skin != null)
                Tanarec.Instance.DestroyOverlay(skin);
        }

        public void loadSkin()
        {
            if (skins.Count > 0)
            {
                skin = Tanarec.Instance.CreateOverlay(skins[0], left, top, 0.2f, 0.3f, 9, SpriteBlendMode.AlphaBlend, true);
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

    /// <summary>
    /// Info box for one squad; Init must run before Show, Hide, Update or Terminate, which all
    /// touch the overlays it creates. Its Terminate hides UIPanel.Terminate rather than overriding
    /// it, so a call through a UIPanel reference runs the base version.
    /// </summary>
    public class UnitDetailedDisplay : UIPanel
    {
        private int ID;
        public OverlayElement BackPanel;
        public OverlayElement BuildReference;
        public OverlayElement ControlsReference;
        public OverlayElement BuilderOption;
        public TextOverlayElement DisplayText;

        public Squad squad = null;

        /// <summary>
        /// Needs a non-null squad. Update runs first so the overlays are positioned before they
        /// appear, and the text is set at once instead of waiting for the ten-update refresh.
        /// </summary>
        public void Show(Squad squadfocus)
        {
            squad = squadfocus;
            Update();
            DisplayText.Text = squad.GetDisplayInfo();

            BackPanel.Visible = true;
            DisplayText.Visible = true;

            // The builder option is shown for bases and wagons only.
            BuilderOption.Visible = squad.SquadGenre == SquadGenres.SQUAD_Base || squad.SquadGenre == SquadGenres.SQUAD_Wagon;
        }

        public void Hide()
        {
            squad = null;
            BackPanel.Visible = false;
            DisplayText.Visible = false;
            BuildReference.Visible = false;
            BuilderOption.Visible = false;
            ControlsReference.Visible = false;
        }

        public void Init()
        {
            BackPanel = Tanarec.Instance.CreateOverlay("UI/InGame/ScrollPlain", 0, 0, 0.4f, 0.2f, 10, SpriteBlendMode.AlphaBlend, true);
            BuilderOption = Tanarec.Instance.CreateOverlay("UI/InGame/CancelOption", 0, 0, 0.4f, 0.2f, 9, SpriteBlendMode.AlphaBlend, true);
            BuildReference = Tanarec.Instance.CreateOverlay("UI/InGame/buildoption", 0, 0, 0.4f, 0.2f, 9, SpriteBlendMode.AlphaBlend, true);
            BuildReference.Hide();
            ControlsReference = Tanarec.Instance.CreateOverlay("UI/InGame/help", 0, 0, 0.4f, 0.2f, 10, SpriteBlendMode.AlphaBlend, true);
            ControlsReference.Hide();
            DisplayText = Tanarec.Instance.CreateTextAreaOverlay("", Color.Black, 17, 10);
            DisplayText.Scale = 0.6f;
            // Ends with everything hidden; nothing shows until Show is called.
            Hide();
        }

        public void Update()
        {
            // Dealing with ControlsReference
            bool toShow = false;
            // The controls help is visible only while A and the right trigger are both held on the
            // pad at index ID, and it is repositioned only at the moment it turns on.
            if ((InputSystem.Instance.CurrentGamePadStates[ID].IsButtonDown(Buttons.A) && InputSystem.Instance.CurrentGamePadStates[ID].IsButtonDown(Buttons.RightTrigger)))
            {
                toShow = true;
            }
            if (ControlsReference.Visible != toShow)
            {
                ControlsReference.Visible = toShow;
                if (toShow)
                {
                    ControlsReference.SetScreenPosition(0.25f, 0.1f);
                }
            }

            // Dealing with BuildReference
            toShow = false;
            if (BuildReference.Visible != toShow)
            {
                BuildReference.Visible = toShow;
                if (toShow)
                {
                    BuildReference.SetScreenPosition(0.25f, 0.1f);
                }
            }
            // With no squad in focus only the reference overlays are handled.
            if (squad == null) { return; }
            BuildReference.SetScreenPosition(0.25f, 0f);
            // Back panel, builder option and text are projected from the squad's world position on
            // every update, with these offsets placing them beside it.
            BackPanel.SetScreenPositionsFromWorld(squad.Position, -0.17f, 0.02f);
            BuilderOption.SetScreenPositionsFromWorld(squad.Position, -0.17f, 0.02f);
            DisplayText.SetScreenPositionsFromWorld(squad.Position, -0.1f, 0.06f);
            // Text is rebuilt only every tenth update, so the shown info can lag by up to nine
            // updates.
            if (Tanarec.Instance.UpdateCount % 10 == 0)
            {
                DisplayText.Text = squad.GetDisplayInfo();
            }
        }

        public void Terminate()
        {
            // All five overlays are destroyed without null checks, which assumes Init has run.
            Tanarec.Instance.DestroyOverlay(BackPanel);
            Tanarec.Instance.DestroyOverlay(BuilderOption);
            Tanarec.Instance.DestroyOverlay(DisplayText);
            Tanarec.Instance.DestroyOverlay(BuildReference);
            Tanarec.Instance.DestroyOverlay(ControlsReference);
        }

    }

    /// <summary>
    /// Global registry mapping command names to parameterless actions; buttons store only the name,
    /// and call resolves it when they are activated.
    /// </summary>
    static class Command
    {
        public delegate void CommandD();

        private static Dictionary<String, CommandD> commandDictionary;

        /// <summary>
        /// The static constructor creates the dictionary before any member is first used.
        /// </summary>
        static Command()
        {
            commandDictionary = new Dictionary<String, CommandD>();
        }

        public static void addCommand(CommandD action, String command)
        {
            // Dictionary.Add throws on a duplicate name, so each name can be registered only once
            // until remove or clear.
            commandDictionary.Add(command, action);
        }

        public static void remove(String command)
        {
            commandDictionary.Remove(command);
        }

        public static void clear()
        {
            commandDictionary.Clear();
        }

        public static Boolean call(String command)
        {
            // The null test must come before ContainsKey, which throws on a null key; an empty
            // name is refused even if registered, and true is returned only when an action
            // actually ran.
            if (command != null && commandDictionary.ContainsKey(command) && command != "")
            {
                commandDictionary[command]();
                return true;
            }

            return false;
        }
    }
}
