using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Reflection;

namespace MIRELIX
{
    /// <summary>
    /// Polled once per frame through Instance. Keeps the last and current state of each device and
    /// turns the differences into press, release, move and scroll calls on whichever listeners are
    /// set.
    /// </summary>
    public class InputSystem
    {
        /// <summary>
        /// Number of players that can be handled (and probably number of controllers) -
        /// the Xbox360 can't handle more people than this.
        /// </summary>
        public const int MaxInputs = 4;

        public MouseState CurrentMouseState;
        public MouseState LastMouseState;
        public KeyboardState CurrentKeyboardState;
        public KeyboardState LastKeyboardState;
        public readonly GamePadState[] CurrentGamePadStates;
        public readonly GamePadState[] LastGamePadStates;

        public IKeyboardListener KeyBoardListener;
        public IGamePadListener GamePadListener;
        public IMouseListener MouseListener;

        /// <summary>
        /// Intitializes the states to be as they are when the game begins.
        /// </summary>
        private InputSystem()
        {
            // Both arrays start as default states with nothing pressed, so a gamepad button
            // already held at the first update is reported as a fresh press.
            CurrentGamePadStates = new GamePadState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            // Reading keyboard and mouse here makes this snapshot the first update's Last state,
            // so keys held since startup do not fire a press.
            CurrentKeyboardState = Microsoft.Xna.Framework.Input.Keyboard.GetState(PlayerIndex.One);
            CurrentMouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
        }

        // For mouse state!
        private ButtonState[] currentMouseButtonStates_ = new ButtonState[(int)MouseButton.End];
        /// <summary>
        /// Index 0 is left, 1 right, 2 middle; the cast to MouseButton in UpdateInputs relies on
        /// the same order.
        /// </summary>
        private ButtonState[] lastMouseButtonStates_ = new ButtonState[(int)MouseButton.End];

        private void PopulateMouseButtonState(ButtonState[] buttonStates, ref MouseState mouseState)
        {
            buttonStates[0] = mouseState.LeftButton;
            buttonStates[1] = mouseState.RightButton;
            buttonStates[2] = mouseState.MiddleButton;
        }

        /// <summary>
        /// Updates the states with their current state (obviously making the previous state correct).
        /// </summary>
        public void UpdateInputs()
        {
            // Update gamepads
            for (int i = 0; i < MaxInputs; ++i)
            {
                // Make last states current
                LastGamePadStates[i] = CurrentGamePadStates[i];
                // And then get the new ones
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // If a listener is set
                if (GamePadListener != null)
                {
                    // Look at pressed buttons
                    // Each public static field of the Buttons enum is one button, so every known
                    // button gets tested. This reflection runs for every pad on every frame while
                    // a listener is set.
                    FieldInfo[] fields = typeof(Buttons).GetFields(BindingFlags.Static | BindingFlags.Public);
                    foreach (FieldInfo field in fields)
                    {

                        Buttons b = (Buttons)field.GetValue(null);
                        if (CurrentGamePadStates[i].IsButtonDown(b))
                        {
                            if (!LastGamePadStates[i].IsButtonDown(b))
                            {
                                // A false return stops the remaining presses for this pad this
                                // frame. They are lost, because next frame the button is already
                                // down in the last state. Releases are still checked.
                                if (!GamePadListener.ButtonPressed(b, (PlayerIndex)i))
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Look at released buttons
                    foreach (FieldInfo field in fields)
                    {
                        Buttons b = (Buttons)field.GetValue(null);
                        if (LastGamePadStates[i].IsButtonDown(b))
                        {
                            if (!CurrentGamePadStates[i].IsButtonDown(b))
                            {
                                // Same for releases: false skips the rest of this pad's releases,
                                // and they are not reported later.
                                if (!GamePadListener.ButtonReleased(b, (PlayerIndex)i))
                                {
                                    break;
                                }
                            }
                        }
                    }
                } // End of if listener isn't null for gamepad
            }

            // Update mouse
            LastMouseState = CurrentMouseState;
            // Last must be copied before polling, or the deltas and change checks would compare a
            // state with itself.
            CurrentMouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();

            // Mouse press/release/move handling first detects mouse button status changes.
            if (MouseListener != null)
            {
                // Get button states
                PopulateMouseButtonState(lastMouseButtonStates_, ref LastMouseState);
                // These arrays are only refreshed while a mouse listener is set.
                PopulateMouseButtonState(currentMouseButtonStates_, ref CurrentMouseState);

                // Fill in the mouse arguments
                MouseInputsArguments mouseArgs;
                mouseArgs.DeltaX = CurrentMouseState.X - LastMouseState.X;
                mouseArgs.DeltaY = CurrentMouseState.Y - LastMouseState.Y;
                // The wheel value is a running total, so this is the change since the last poll:
                // 240 to 360 gives 120.
                mouseArgs.DeltaScroll = CurrentMouseState.ScrollWheelValue - LastMouseState.ScrollWheelValue;
                mouseArgs.X = CurrentMouseState.X;
                mouseArgs.Y = CurrentMouseState.Y;
                mouseArgs.Scroll = CurrentMouseState.ScrollWheelValue;

                // Call movement/scrolling events at 'regular' intervals
                if ( mouseArgs.DeltaX != 0 || mouseArgs.DeltaY != 0 )
                    MouseListener.MouseMoved(mouseArgs);
                if ( mouseArgs.DeltaScroll != 0 )
                    MouseListener.MouseScrolled(mouseArgs);
                
                // Look at button press/release changes
                for ( int i = 0; i < (int)MouseButton.End; ++i )
                {
                    // A false return from the listener ends the loop, so the other buttons'
                    // changes this frame are dropped.
                    if ( lastMouseButtonStates_[i] != currentMouseButtonStates_[i] )
                    {
                        if ( currentMouseButtonStates_[i] == ButtonState.Pressed )
                        {
                            if ( !MouseListener.MousePressed( (MouseButton)i, mouseArgs ) )
                                break;
                        }
                        else
                        {
                            if ( !MouseListener.MouseReleased((MouseButton)i, mouseArgs))
                                break;
                        }
                    }
                }
            } // End of if mouse listener isn't null

            // Update the keyboard
            LastKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Microsoft.Xna.Framework.Input.Keyboard.GetState(PlayerIndex.One);

            // Call res pective listeners pressed/released
            if (KeyBoardListener != null)
            {
                // Look at button presses
                Keys[] currentKeys = CurrentKeyboardState.GetPressedKeys();
                int currentKeysCount = currentKeys.Length;
                for (int i = 0; i < currentKeysCount; ++i)
                {
                    if (!LastKeyboardState.IsKeyDown(currentKeys[i]))
                    {
                        // False stops the remaining presses; the release pass below still runs.
                        if (!KeyBoardListener.KeyPressed(currentKeys[i]))
                        {
                            break;
                        }
                    }
                }

                // And button releases
                Keys[] lastKeys = LastKeyboardState.GetPressedKeys();
                int lastKeysCount = lastKeys.Length;

                for (int i = 0; i < lastKeysCount; ++i)
                {
                    if (!CurrentKeyboardState.IsKeyDown(lastKeys[i]))
                    {
                        // False stops the remaining releases for this frame; they are not reported
                        // later.
                        if (!KeyBoardListener.KeyReleased(lastKeys[i]))
                        {
                            break;
                        }
                    }
                }
            } // End of if keyboard listener isn't null
        } // End of UpdateInput

        /// <summary>
        /// This singleton instance variable will be initialized when InputSystem.Instance
        /// is referenced for the first time.
        /// </summary>
        public static InputSystem Instance = new InputSystem();
    }

}
