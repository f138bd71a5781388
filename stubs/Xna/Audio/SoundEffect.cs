// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Audio SoundEffect and Cue: there is no sound device.
// SoundEffect.Play plays nothing; it notes the effect's Name (the asset name it was loaded as) for the host's
// `screen` command, which lists and clears the effects played since it last ran. Cue (XACT) is only named by a
// field of the game, so it is just the type.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
	public sealed class SoundEffect
	{
		internal static readonly List<string> played = new List<string>();

		internal SoundEffect(string name) { Name = name; }

		public string Name { get; private set; }
		public bool Play() { return Play(1, 0, 0); }
		public bool Play(float volume, float pitch, float pan) { played.Add(Name); return true; }
	}

	public sealed class Cue
	{
		Cue() { }
	}
}
