// Stand-in for XNA 3.1's Keyboard, Mouse and GamePad and their states: headless. No device is attached; GetState
// returns what the host's typed commands (key, mouse, button, wheel, pad; see Game/Host.cs) have set. Only player
// one has a pad, connected once a `pad` command has been used.
using System;
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
	public static class Keyboard
	{
		public static KeyboardState GetState() { return new KeyboardState(Host.KeysDown.ToArray()); }
		public static KeyboardState GetState(PlayerIndex playerIndex) { return GetState(); }
	}

	/// Pressed keys in ascending key code order.
	public struct KeyboardState
	{
		readonly Keys[] keys;

		public KeyboardState(params Keys[] keys) { this.keys = keys == null ? null : keys.Distinct().OrderBy(k => k).ToArray(); }

		public bool IsKeyDown(Keys key) { return keys != null && Array.IndexOf(keys, key) >= 0; }
		public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
		public Keys[] GetPressedKeys() { return keys == null ? new Keys[0] : (Keys[])keys.Clone(); }
	}

	public enum ButtonState { Released, Pressed }

	public static class Mouse
	{
		public static MouseState GetState()
		{
			return new MouseState(Host.MouseX, Host.MouseY, Host.Wheel, Host.Left, Host.Middle, Host.Right);
		}
	}

	public struct MouseState
	{
		internal MouseState(int x, int y, int scrollWheel, ButtonState left, ButtonState middle, ButtonState right) : this()
		{
			X = x; Y = y; ScrollWheelValue = scrollWheel; LeftButton = left; MiddleButton = middle; RightButton = right;
		}

		public int X { get; private set; }
		public int Y { get; private set; }
		public int ScrollWheelValue { get; private set; }
		public ButtonState LeftButton { get; private set; }
		public ButtonState MiddleButton { get; private set; }
		public ButtonState RightButton { get; private set; }
	}

	public static class GamePad
	{
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			return playerIndex == PlayerIndex.One ? new GamePadState(Host.PadConnected, Host.PadButtons) : new GamePadState();
		}
	}

	/// <summary>
	/// This stub has no ThumbSticks or Triggers members, unlike XNA's GamePadState. Analog input
	/// reaches callers only as the stick-direction and trigger flags of Buttons.
	/// </summary>
	public struct GamePadState
	{
		readonly Buttons buttons;

		internal GamePadState(bool isConnected, Buttons buttons) : this() { IsConnected = isConnected; this.buttons = buttons; }

		public bool IsConnected { get; private set; }
		public GamePadButtons Buttons { get { return new GamePadButtons(buttons); } }
		public GamePadDPad DPad { get { return new GamePadDPad(buttons); } }
		public bool IsButtonDown(Buttons button) { return (buttons & button) == button; }
		public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
	}

	public struct GamePadButtons
	{
		readonly Buttons b;
		internal GamePadButtons(Buttons buttons) { b = buttons; }
		ButtonState Get(Buttons button) { return (b & button) != 0 ? ButtonState.Pressed : ButtonState.Released; }

		public ButtonState A { get { return Get(Input.Buttons.A); } }
		public ButtonState B { get { return Get(Input.Buttons.B); } }
		public ButtonState X { get { return Get(Input.Buttons.X); } }
		public ButtonState Y { get { return Get(Input.Buttons.Y); } }
		public ButtonState Back { get { return Get(Input.Buttons.Back); } }
		public ButtonState Start { get { return Get(Input.Buttons.Start); } }
		public ButtonState LeftShoulder { get { return Get(Input.Buttons.LeftShoulder); } }
		public ButtonState RightShoulder { get { return Get(Input.Buttons.RightShoulder); } }
		public ButtonState LeftStick { get { return Get(Input.Buttons.LeftStick); } }
		public ButtonState RightStick { get { return Get(Input.Buttons.RightStick); } }
		public ButtonState BigButton { get { return Get(Input.Buttons.BigButton); } }
	}

	public struct GamePadDPad
	{
		readonly Buttons b;
		internal GamePadDPad(Buttons buttons) { b = buttons; }
		ButtonState Get(Buttons button) { return (b & button) != 0 ? ButtonState.Pressed : ButtonState.Released; }

		public ButtonState Up { get { return Get(Buttons.DPadUp); } }
		public ButtonState Down { get { return Get(Buttons.DPadDown); } }
		public ButtonState Left { get { return Get(Buttons.DPadLeft); } }
		public ButtonState Right { get { return Get(Buttons.DPadRight); } }
	}

	/// The pad's buttons as flags, with XInput's bit values.
	[Flags]
	public enum Buttons
	{
		DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, LeftStick = 64, RightStick = 128,
		LeftShoulder = 256, RightShoulder = 512, BigButton = 2048, A = 4096, B = 8192, X = 16384, Y = 32768,
		LeftThumbstickLeft = 2097152, RightTrigger = 4194304, LeftTrigger = 8388608,
		RightThumbstickUp = 16777216, RightThumbstickDown = 33554432, RightThumbstickRight = 67108864,
		RightThumbstickLeft = 134217728, LeftThumbstickUp = 268435456, LeftThumbstickDown = 536870912,
		LeftThumbstickRight = 1073741824
	}
}
