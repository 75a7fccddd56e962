// Stand-in for the Unity 4.6 engine: Resources (assets under Resources/ beside the program, or served by the host) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] s_ImageExtensions = { ".png" };

		static readonly Dictionary<string, Object> s_Served = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		// The host hands over an object to give for path, as the game's asset database would.
		public static void Serve(string path, Object asset)
		{
			if (asset == null) s_Served.Remove(path);
			else s_Served[path] = asset;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		// A served object first, then Resources/<path>.<ext>: text and data files as TextAsset, PNG
		// files as Texture2D; null when there is none of the type asked for.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object served;
			if (s_Served.TryGetValue(path, out served) && served != null && systemTypeInstance.IsInstanceOfType(served)) return served;
			string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/'));
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				Object o = LoadFile(basePath, s_TextExtensions, ReadText);
				if (o != null) return o;
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
			{
				Object o = LoadFile(basePath, s_ImageExtensions, ReadImage);
				if (o != null) return o;
			}
			return null;
		}

		// The same object for the same file until UnloadUnusedAssets.
		static Object LoadFile(string basePath, string[] extensions, Func<string, Object> read)
		{
			foreach (string ext in extensions)
			{
				string file = basePath + ext;
				Object o;
				if (s_Loaded.TryGetValue(file, out o) && o != null) return o;
				if (!File.Exists(file)) continue;
				o = read(file);
				o.name = Path.GetFileNameWithoutExtension(file);
				s_Loaded[file] = o;
				return o;
			}
			return null;
		}

		static Object ReadText(string file)
		{
			return new TextAsset(File.ReadAllBytes(file));
		}

		// The size comes from the PNG header (the IHDR chunk's width and height).
		static Object ReadImage(string file)
		{
			byte[] data = File.ReadAllBytes(file);
			int w = 0, h = 0;
			if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			return new Texture2D(w, h);
		}

		// Nothing is held apart from what the game keeps: loaded files are read again on the next Load.
		public static void UnloadUnusedAssets()
		{
			s_Loaded.Clear();
		}

		internal static void Reset()
		{
			s_Served.Clear();
			s_Loaded.Clear();
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		// As later engines give it, for text the host serves.
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }

		public string text { get { return Decode(m_Bytes); } }

		// UTF-8, a byte order mark left out (WWW.text reads its bytes the same way).
		internal static string Decode(byte[] b)
		{
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}

		public override string ToString()
		{
			return text;
		}
	}
}
