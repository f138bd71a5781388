using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
    /// <summary>
    /// Base for menu and game states. A state change is recorded here and carried out on the next
    /// Update, never straight from an input handler.
    /// </summary>
    public class BaseGameState
    {
        protected Tanarec tanarec = null;
        BaseGameState FutureGameState = null;

        public BaseGameState()
        {
        }

        public BaseGameState(Tanarec tanarec)
        {
            this.tanarec = tanarec;
        }

        /// <summary>
        /// Init is one time initialization of game logic objects like textures, etc
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Update is execution of game logic - use while the game is effectively active - must not perform any 3D graphics
        /// </summary>
        public virtual void Update()
        {
            // Overrides must call base.Update, otherwise a requested state change never takes
            // effect.
            if (FutureGameState != null)
            {
                GameGlobal.Instance.ChangeGameStateImmediate(FutureGameState);
            }
        }

        /// <summary>
        /// This draws the next development cycle, done seperately from game logic to ensure it isn't linked to the frame rate of the game
        /// </summary>
        public virtual void GraphicsUpdate()
        {
        }

        public virtual void Terminate()
        {
        }


        public virtual void LButtonDown()
        { }

        public virtual void LButtonUp()
        { }

        public virtual void RButtonDown()
        { }

        public virtual void RButtonUp()
        { }

        public virtual void MButtonDown()
        { }

        public virtual void MButtonUp()
        { }

        public virtual void KeyPressed(Keys key)
        { }

        public virtual void KeyReleased(Keys key)
        { }

        public virtual void ButtonPressed(Buttons button)
        { }

        public virtual void ButtonReleased(Buttons button)
        { }

        /// <summary>
        /// Only records the request. The switch happens inside this state's next Update.
        /// </summary>
        public void ChangeGameState(BaseGameState newgamestate)
        {
            this.FutureGameState = newgamestate;
        }
    }
}
