/*
 * Contract for receiving gamepad button presses and releases, together with the PlayerIndex that
 * sent them; each handler returns a bool.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MIRELIX
{
    public interface IGamePadListener
    {
        bool ButtonPressed(Buttons button, PlayerIndex playerIndex);
        bool ButtonReleased(Buttons button, PlayerIndex playerIndex);
    }
}
