/*
 * Contract for receiving key presses and releases, each answered with a bool.
 */
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
    public interface IKeyboardListener
    {
        bool KeyPressed(Keys key);
        bool KeyReleased(Keys key);
    }
}
