// Stand-in for the window and devices of an XNA 3.1 game: no keyboard, mouse or pad is attached, so Game.Run reads
// typed commands from Console.In between frames, one a line, and Keyboard, Mouse and GamePad return what they set:
//   wait N                      run N frames (Update then Draw, 1/60 s of game time each)
//   key K down|up               K a Keys name (A, D1, Enter, Escape, LeftShift, F1, ...)
//   mouse X Y                   pointer to pixel X, Y
//   button left|right|middle down|up
//   wheel N                     add N to the wheel value (120 a notch)
//   pad B down|up               B a Buttons name, player one; the pad reads as connected once used
//   realtime on|off             pace frames at 60 a second (the default) or run them as fast as they go
//   screen                      print what the last drawn frame drew: `sprite ASSET X Y W H` per SpriteBatch.Draw
//                               (destination rectangle), `text "TEXT" X Y` per DrawString, then `music SONG` while
//                               MediaPlayer plays, `sound NAME` per SoundEffect.Play since the last `screen`, and
//                               `triangles N` (drawn with DrawUserIndexedPrimitives / DrawUserPrimitives)
// Blank lines and lines starting with # are skipped; an unknown or malformed command prints one error line on
// Console.Error and is skipped.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework
{
	internal static class Host
	{
		internal static readonly SortedSet<Keys> KeysDown = new SortedSet<Keys>();
		internal static int MouseX, MouseY, Wheel;
		internal static ButtonState Left, Right, Middle;
		internal static Buttons PadButtons;
		internal static bool PadConnected, RealTime = true;

		internal static void Reset()
		{
			KeysDown.Clear();
			MouseX = MouseY = Wheel = 0;
			Left = Right = Middle = ButtonState.Released;
			PadButtons = 0;
			PadConnected = false;
			RealTime = true;
		}

		/// Carries out one typed line and returns the number of frames to run.
		internal static int Command(string line, GraphicsDevice device)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return 0;
			int n, m;
			bool? down = w.Length == 3 ? (w[2] == "down" ? true : w[2] == "up" ? false : (bool?)null) : null;
			switch (w[0])
			{
				case "wait":
					if (w.Length == 2 && int.TryParse(w[1], out n) && n >= 0) return n;
					break;
				case "key":
					Keys key;
					if (down != null && TryName(w[1], out key))
					{
						if (down.Value) KeysDown.Add(key); else KeysDown.Remove(key);
						return 0;
					}
					break;
				case "mouse":
					if (w.Length == 3 && int.TryParse(w[1], out n) && int.TryParse(w[2], out m)) { MouseX = n; MouseY = m; return 0; }
					break;
				case "button":
					if (down != null)
					{
						ButtonState state = down.Value ? ButtonState.Pressed : ButtonState.Released;
						if (w[1] == "left") { Left = state; return 0; }
						if (w[1] == "right") { Right = state; return 0; }
						if (w[1] == "middle") { Middle = state; return 0; }
					}
					break;
				case "wheel":
					if (w.Length == 2 && int.TryParse(w[1], out n)) { Wheel += n; return 0; }
					break;
				case "pad":
					Buttons button;
					if (down != null && TryName(w[1], out button))
					{
						PadConnected = true;
						PadButtons = down.Value ? PadButtons | button : PadButtons & ~button;
						return 0;
					}
					break;
				case "realtime":
					if (w.Length == 2 && (w[1] == "on" || w[1] == "off")) { RealTime = w[1] == "on"; return 0; }
					break;
				case "screen":
					if (w.Length != 1) break;
					foreach (string item in device.shown) Console.Out.WriteLine(item);
					if (MediaPlayer.State == MediaState.Playing && MediaPlayer.Queue.ActiveSong != null)
						Console.Out.WriteLine("music " + MediaPlayer.Queue.ActiveSong.Name);
					foreach (string sound in SoundEffect.played) Console.Out.WriteLine("sound " + sound);
					SoundEffect.played.Clear();
					Console.Out.WriteLine("triangles " + device.shownTriangles);
					return 0;
				default:
					Console.Error.WriteLine("error: unknown command: " + line.Trim());
					return 0;
			}
			Console.Error.WriteLine("error: malformed command: " + line.Trim());
			return 0;
		}

		static bool TryName<T>(string name, out T value) where T : struct, Enum
		{
			return Enum.TryParse(name, true, out value) && char.IsLetter(name[0]) && Enum.IsDefined(typeof(T), value);
		}
	}
}
