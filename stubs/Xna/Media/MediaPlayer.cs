// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Media Song and MediaPlayer: there is no sound device. MediaPlayer
// keeps what it was asked (the active song, Playing or Stopped, IsRepeating) and plays nothing; the host's `screen`
// command prints `music NAME` while a song is playing.
using System;

namespace Microsoft.Xna.Framework.Media
{
	public sealed class Song
	{
		internal Song(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public static class MediaPlayer
	{
		static readonly MediaQueue queue = new MediaQueue();

		public static bool IsRepeating { get; set; }
		public static MediaState State { get; private set; }
		public static MediaQueue Queue { get { return queue; } }

		public static void Play(Song song)
		{
			if (song == null) throw new ArgumentNullException("song");
			queue.ActiveSong = song;
			State = MediaState.Playing;
		}

		public static void Stop() { State = MediaState.Stopped; }
	}

	public sealed class MediaQueue
	{
		internal MediaQueue() { }
		public Song ActiveSong { get; internal set; }
	}

	public enum MediaState { Stopped, Playing, Paused }
}
