// Stand-in for UnityEngine's Resources, TextAsset, PlayerPrefs and SceneManager: files on disk, prefs in a file, scenes built by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }

		public byte[] bytes { get; }
		public string text { get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd(); } }
	}

	public static class Resources
	{
		static readonly string[] extensions = { ".csv", ".txt", ".xml", ".bytes", ".json" };

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// text file, or a blank placeholder for art
		public static Object Load(string path, Type type)
		{
			if (type == typeof(Object) || type == typeof(TextAsset))
				foreach (string ext in extensions)
				{
					string file = Path.Combine(StandIn.ResourcesFolder, path + ext);
					if (File.Exists(file))
						return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				}
			if (type == typeof(Object) || type == typeof(TextAsset) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				return null;
			// Any other concrete type gets a new blank named after the file even when no such
			// asset exists, where Unity returns null.
			return StandIn.Blank(type, Path.GetFileName(path));
		}

		/// <summary>
		/// Done at once here; in Unity the unload runs over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true, progress = 1f }; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;

		// key, then i or s, then the value, a line each
		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null)
					return data;
				data = new Dictionary<string, object>();
				if (File.Exists(StandIn.PrefsFile))
					foreach (string line in File.ReadAllLines(StandIn.PrefsFile))
					{
						string[] f = line.Split('\t');
						if (f.Length == 3)
							data[Unescape(f[0])] = f[1] == "i" ? int.Parse(f[2]) : (object)Unescape(f[2]);
					}
				return data;
			}
		}

		internal static void Reload() { data = null; }

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					b.Append(s[i]);
			return b.ToString();
		}

		public static void Save()
		{
			var b = new StringBuilder();
			foreach (var pair in Data)
				b.Append(Escape(pair.Key)).Append(pair.Value is int ? "\ti\t" : "\ts\t").Append(pair.Value is int ? pair.Value.ToString() : Escape((string)pair.Value)).Append('\n');
			File.WriteAllText(StandIn.PrefsFile, b.ToString());
		}

		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static void SetInt(string key, int value)
		{
			// Each set or delete rewrites the file at once; Unity keeps changes in memory until
			// Save or quit.
			Data[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Data[key] = value ?? "";
			Save();
		}

		public static void DeleteKey(string key)
		{
			Data.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Data.Clear();
			Save();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// loads a few frames later, once allowSceneActivation is set
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { scene = sceneName };
			StandIn.loads.Add(op);
			return op;
		}
	}
}
