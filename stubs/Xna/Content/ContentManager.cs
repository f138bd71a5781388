// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Content.ContentManager and ContentLoadException: no .xnb files;
// Load<T>(name) reads the source asset under RootDirectory (relative to the working directory, else to the
// program's directory), matching each path segment ignoring case as XNA on Windows does: Texture2D from .png (Width
// and Height from the PNG header, Name the asset name as asked), SpriteFont from .spritefont (XNA's font
// description XML: Size and Spacing), Effect from .fx (not compiled), SoundEffect and Song from .wav (not decoded).
// A second Load of one name returns the same object; a missing file throws ContentLoadException naming the asset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
	public class ContentManager
	{
		readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

		public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }
		public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
		{
			if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");
			ServiceProvider = serviceProvider;
			RootDirectory = rootDirectory;
		}

		public IServiceProvider ServiceProvider { get; private set; }
		public string RootDirectory { get; set; }

		public virtual T Load<T>(string assetName)
		{
			string key = assetName.Replace('\\', '/');
			object asset;
			if (!loaded.TryGetValue(key, out asset))
			{
				Type t = typeof(T);
				string ext = t == typeof(Texture2D) || t == typeof(Texture) ? ".png" : t == typeof(SpriteFont) ? ".spritefont"
					: t == typeof(Effect) ? ".fx" : t == typeof(SoundEffect) || t == typeof(Song) ? ".wav" : null;
				if (ext == null) throw new ContentLoadException("Error loading \"" + assetName + "\". Cannot load assets of type " + t.Name + ".");
				string path = Find(key, ext);
				if (path == null) throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
				try
				{
					asset = ext == ".png" ? ReadPng(path, assetName) : ext == ".spritefont" ? ReadFont(path)
						: ext == ".fx" ? new Effect(assetName) : t == typeof(Song) ? new Song(assetName) : (object)new SoundEffect(assetName);
				}
				catch (Exception e) when (!(e is ContentLoadException))
				{
					throw new ContentLoadException("Error loading \"" + assetName + "\". " + e.Message, e);
				}
				loaded[key] = asset;
			}
			if (!(asset is T)) throw new ContentLoadException("Error loading \"" + assetName + "\". Asset is not a " + typeof(T).Name + ".");
			return (T)asset;
		}

		public virtual void Unload() { loaded.Clear(); }

		string Find(string key, string ext)
		{
			string root = RootDirectory ?? "";
			string dir = Path.GetFullPath(root.Length == 0 ? "." : root);
			if (!Directory.Exists(dir)) dir = Path.Combine(AppContext.BaseDirectory, root);
			string[] parts = key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length && dir != null && Directory.Exists(dir); i++)
			{
				bool last = i == parts.Length - 1;
				dir = Match(last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir), last ? parts[i] + ext : parts[i]);
				if (last) return dir;
			}
			return null;
		}

		static string Match(string[] entries, string name)
		{
			return entries.FirstOrDefault(e => Path.GetFileName(e) == name)
				?? entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase));
		}

		static Texture2D ReadPng(string path, string assetName)
		{
			byte[] head = new byte[24];
			using (FileStream f = File.OpenRead(path))
				if (f.Read(head, 0, 24) < 24 || head[1] != 'P' || head[2] != 'N' || head[3] != 'G' || head[12] != 'I' || head[13] != 'H')
					throw new ContentLoadException("Error loading \"" + assetName + "\". Not a PNG image.");
			return new Texture2D(assetName, BigEndian(head, 16), BigEndian(head, 20));
		}

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		static SpriteFont ReadFont(string path)
		{
			XDocument doc = XDocument.Load(path);
			XElement size = doc.Descendants("Size").First(), spacing = doc.Descendants("Spacing").FirstOrDefault();
			return new SpriteFont(float.Parse(size.Value, CultureInfo.InvariantCulture),
				spacing == null ? 0 : float.Parse(spacing.Value, CultureInfo.InvariantCulture));
		}
	}

	public class ContentLoadException : Exception
	{
		public ContentLoadException() { }
		public ContentLoadException(string message) : base(message) { }
		public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
	}
}
