/*
 * Menu screen state that hands its lifecycle and input to the JalvazoUIManager singleton. Init
 * resets the manager, loads the layout named by startupstate and starts the menu music. Each tick,
 * Update runs the UI and then lets the base class apply any state change queued through
 * ChangeGameState. Left mouse releases, key releases and pad button releases go to the same
 * manager, and Terminate shuts it down, so Terminate has to come after Init.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;

namespace MIRELIX
{
    public class SkirmishMenuGameState : BaseGameState
    {
        TextOverlayElement mousepos;

        float accel = 0.01f;

        /// <summary>
        /// Layout file that Init loads, so a new value only takes effect if it is set before Init
        /// runs.
        /// </summary>
        public string startupstate = "UI/Menus/MainMenu.txt";

        public SkirmishMenuGameState()
        {
        }

        public SkirmishMenuGameState(Tanarec tanarec)
        {
            this.tanarec = tanarec;
        }
	
		public override void Init()
		{
            JalvazoUIManager.Instance.Init();
            JalvazoUIManager.Instance.Load(startupstate);
            // The null check lets the menu start when no network status overlay exists.
            if(Tanarec.NetworkStatus != null) Tanarec.NetworkStatus.Hide();
            //Music for game
            SoundManager.Instance.PlaySong("Audio/newkara");
        }

        public override void Update()
        {
            JalvazoUIManager.Instance.Update();
            // The base call comes after the UI update, so a state change that a UI action requests
            // in this tick is applied at the end of the same tick.
            base.Update();
        }

        public override void GraphicsUpdate()
        {
        }

        public override void Terminate()
        {
            JalvazoUIManager.Instance.Terminate();
        }

        public override void LButtonDown()
        {
        }

        public override void LButtonUp()
        {
            // Clicks fire on release and use the engine-wide mouse position, because the handler
            // receives no coordinates.
            JalvazoUIManager.Instance.MouseClick(Tanarec.Instance.MousePos.X, Tanarec.Instance.MousePos.Y);
            Console.WriteLine(Tanarec.Instance.MousePos.X.ToString() + ", " + Tanarec.Instance.MousePos.Y.ToString());
        }

        public override void RButtonDown()
        {
        }

        public virtual void RButtonUp()
        {
        }

        public override void MButtonDown()
        {
        }

        public override void MButtonUp()
        {
        }

        public override void KeyPressed(Keys key)
        {
        }

        public override void KeyReleased(Keys key)
        {
            JalvazoUIManager.Instance.KeyReleased(key);
        }

        public override void ButtonPressed(Buttons button)
        {
        }

        public override void ButtonReleased(Buttons button)
        {
            JalvazoUIManager.Instance.ButtonReleased(button);
        }
    }
}
