/*
 * Mouse button identifiers, a bundle of position and scroll values plus their deltas, and a
 * listener contract for press, release, move and scroll callbacks.
 */
namespace MIRELIX
{
    public enum MouseButton
    {
        Left,
        Right,
        Middle,
        /// <summary>
        /// End comes after the three buttons, so its value, 3, equals their count.
        /// </summary>
        End
    };

    public struct MouseInputsArguments
    {
        public int DeltaX;
        public int DeltaY;
        public int DeltaScroll;
        public int X;
        public int Y;
        public int Scroll;
    };

    public interface IMouseListener
    {
        bool MousePressed(MouseButton button, MouseInputsArguments args);
        bool MouseReleased(MouseButton button, MouseInputsArguments args);
        void MouseMoved(MouseInputsArguments args);
        void MouseScrolled(MouseInputsArguments args);
    }
}
