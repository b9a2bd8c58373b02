// Stand-in for the Unity engine: PlayerPrefs, kept in the file playerprefs.txt under Application.persistentDataPath (GAME_DATA_DIR).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		/// <summary>
		/// Unity keeps prefs in a per-platform store (the registry on Windows, a plist on macOS),
		/// not in a text file under persistentDataPath.
		/// </summary>
		const string FileName = "playerprefs.txt";

		static readonly object _lock = new object();
		// Each key's value: an int, a float or a string, as it was set.
		static Dictionary<string, object> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		// Forgets the loaded values; the next use reads the file of the current data folder.
		internal static void ResetCache()
		{
			lock (_lock)
				_values = null;
		}

		// One line a key: type (i, f, s), tab, key, tab, value; tabs, newlines and backslashes escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				if (_values != null)
					return _values;
				Dictionary<string, object> values = new Dictionary<string, object>();
				string path = FilePath;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3)
							continue;
						string key = Unescape(parts[1]);
						string value = Unescape(parts[2]);
						int i;
						float f;
						if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
							values[key] = i;
						else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
							values[key] = f;
						else if (parts[0] == "s")
							values[key] = value;
					}
				_values = values;
				return _values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		static void Write()
		{
			StringBuilder sb = new StringBuilder();
			List<string> keys = new List<string>(Values.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys)
			{
				object v = _values[key];
				string type = v is int ? "i" : v is float ? "f" : "s";
				string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			string path = FilePath;
			string temp = path + ".tmp";
			File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
			File.Move(temp, path, true);
		}

		static void Set(string key, object value)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			lock (_lock)
			{
				Values[key] = value;
				// Each set rewrites the whole file at once, while Unity keeps changes in memory
				// and writes them on Save or when the application quits.
				Write();
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			if (key == null)
				return defaultValue;
			lock (_lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static void Save()
		{
			lock (_lock)
				Write();
		}
	}
}
