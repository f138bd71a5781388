using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace MIRELIX
{
	/// <summary>
	/// Plays the game's sound effects and its one piece of music at a time. Sounds load through
	/// Tanarec's content manager, which keeps each loaded asset for the next call.
	/// </summary>
	public class SoundManager
	{
		private static readonly SoundManager instance = new SoundManager();

		private SoundManager()
		{
		}

		public static SoundManager Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Music keeps repeating until another song replaces it.
		/// </summary>
		public void Init()
		{
			MediaPlayer.IsRepeating = true;
		}

		public void Terminate()
		{
			MediaPlayer.Stop();
		}

		/// <summary>
		/// Plays the sound effect Audio/name once, e.g. Play("Explode").
		/// </summary>
		public void Play(string name)
		{
			Tanarec.Instance.Content.Load<SoundEffect>("Audio/" + name).Play();
		}

		/// <summary>
		/// Takes the full asset name, e.g. "Audio/courage", and plays it in place of the song
		/// playing now.
		/// </summary>
		public void PlaySong(string assetName)
		{
			Song song = Tanarec.Instance.Content.Load<Song>(assetName);
			MediaPlayer.Stop();
			MediaPlayer.Play(song);
		}
	}
}
