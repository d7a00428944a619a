// Stand-in for UnityEngine.PlayerPrefs: typed keys kept in memory (readable at once after a Set)
// and written to a file by Save(). The folder is a stand-in-only setting: PlayerPrefs.Folder, else
// the environment variable MULTISPACE_PREFS_DIR, else the program's own folder. Engine.Reset drops
// the in-memory copy (the file stays), so the next access reads what a fresh start would read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		public const string FileName = "PlayerPrefs.txt";
		private static readonly object s_lock = new object();
		private static Dictionary<string, object> s_values;
		private static string s_folder;

		static PlayerPrefs() { Engine.AddResetHook(Reload); }

		// Stand-in-only: where the file lives; setting it makes the next access read from there.
		public static string Folder
		{
			get
			{
				if (!string.IsNullOrEmpty(s_folder))
					return s_folder;
				string env = Environment.GetEnvironmentVariable("MULTISPACE_PREFS_DIR");
				return string.IsNullOrEmpty(env) ? AppContext.BaseDirectory : env;
			}
			set { lock (s_lock) { s_folder = value; s_values = null; } }
		}
		public static string FilePath { get { return Path.Combine(Folder, FileName); } }

		// Stand-in-only: forgets unsaved values; the next access re-reads the file.
		public static void Reload() { lock (s_lock) s_values = null; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }

		public static bool HasKey(string key) { lock (s_lock) return Values().ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_lock) Values().Remove(key); }
		public static void DeleteAll() { lock (s_lock) Values().Clear(); }

		// One line per key: type letter, key, value, tab-separated, with \ \t \n \r escaped.
		public static void Save()
		{
			lock (s_lock)
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, object> pair in Values())
				{
					char type = pair.Value is int ? 'i' : pair.Value is float ? 'f' : 's';
					string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
						: Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
					sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
				}
				Directory.CreateDirectory(Folder);
				string path = FilePath, temp = path + ".tmp";
				File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
				File.Move(temp, path, true);
			}
		}

		private static void Set(string key, object value) { lock (s_lock) Values()[key] = value; }

		// A missing key, or one stored with another type, gives the default (as in Unity).
		private static T Get<T>(string key, T defaultValue)
		{
			lock (s_lock)
			{
				object value;
				return Values().TryGetValue(key, out value) && value is T t ? t : defaultValue;
			}
		}

		private static Dictionary<string, object> Values()
		{
			if (s_values != null)
				return s_values;
			Dictionary<string, object> values = new Dictionary<string, object>();
			string path = FilePath;
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3)
						continue;
					string key = Unescape(parts[1]), value = Unescape(parts[2]);
					int i;
					float f;
					if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
						values[key] = i;
					else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
						values[key] = f;
					else if (parts[0] == "s")
						values[key] = value;
				}
			return s_values = values;
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
