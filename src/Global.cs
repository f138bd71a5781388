/*
 * Static fields shared across the game: the graphics device, a 1024 by 768 screen size that menu
 * code divides pixel sizes by, the running game, team indices 0 and 1, and two player controller
 * slots.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MIRELIX
{
    public class Global
    {
        public static bool IsDebugging = true;

        public static GraphicsDevice GraphicsDevice;
        public static int ScreenWidth = 1024;
        public static int ScreenHeight = 768;

        // Essentially, a pointer to the game itself.
        public static EVTARO_Game Game = null;

        public const int FRIEND = 0;
        public const int ENEMY = 1;
        public static int PlayerControllerCount = 2;
        public static int MouseUsingPlayer = 0;
        public static PlayerControllerClass[] PlayerController = new PlayerControllerClass[2];
    }
}
