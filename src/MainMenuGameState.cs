/*
 * Runs the main menu screen. Init shows a full-screen menu overlay and two empty text overlays,
 * then starts the menu song, and Terminate destroys those three overlays. Update only defers to
 * the base state, and the mouse button hooks do nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    public class MainMenuGameState : BaseGameState
    {
        /// <summary>
        /// The state numbers chain from NewGameState. Static initializers run in textual order,
        /// giving 1, 2 and 3.
        /// </summary>
        public static int NewGameState = 1;
        public static int LoadGameState = NewGameState + 1;
        public static int SaveGameState = LoadGameState + 1;

        OverlayElement mainscreen;

        OverlayElement NewGamePanel;
        OverlayElement LoadGamePanel;

        TextOverlayElement mousePositionInfo = null;
        TextOverlayElement isIntersect = null;


        Microsoft.Xna.Framework.Audio.Cue mainmenumusic;


        public MainMenuGameState()
        {
        }

        /// <summary>
        /// Stores the given instance in the inherited tanarec field, while Init and Terminate go
        /// through Tanarec.Instance.
        /// </summary>
        public MainMenuGameState(Tanarec tanarec)
        {
            this.tanarec = tanarec;
        }

        public void testNewGame()
        {
            System.Console.WriteLine("new game!");
        }

        public void testLoadGame()
        {
            System.Console.WriteLine("Raondom game!");
        }

        public override void Init()
        {
            // Position 0,0 and size 1,1 span the whole screen in the same 0 to 1 units that Petals
            // treats as on-screen.
            mainscreen = Tanarec.Instance.CreateOverlay("UI/Menus/MainScreen", 0.0f, 0.0f, 1.0f, 1.0f, 1);

            // Both text areas start empty, with white text.
            mousePositionInfo = Tanarec.Instance.CreateTextAreaOverlay("", new Color(1, 1, 1), 19, 9);
            isIntersect = Tanarec.Instance.CreateTextAreaOverlay("", new Color(1, 1, 1), 19, 9);

            SoundManager.Instance.PlaySong("Audio/newkara");
        }

        public override void Update()
        {
            base.Update();
        }

        public override void GraphicsUpdate()
        {
        }

        /// <summary>
        /// Destroys only the overlays Init created, so Init must have run first for these fields to
        /// be set.
        /// </summary>
        public override void Terminate()
        {
            Tanarec.Instance.DestroyOverlay(mainscreen);
            Tanarec.Instance.DestroyOverlay(mousePositionInfo);
            Tanarec.Instance.DestroyOverlay(isIntersect);
        }
        /// <summary>
        /// The empty overrides replace the base mouse handlers, so clicks in this state trigger
        /// nothing.
        /// </summary>
        public override void LButtonDown()
        {
        }

        public override void LButtonUp()
        {
        }

        public override void RButtonDown()
        {
        }

        public override void RButtonUp()
        {
        }

        public override void MButtonDown()
        {
        }

        public override void MButtonUp()
        {
        }
    }
}
