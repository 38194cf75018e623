// Stand-in for Unity's PlayerPrefs, kept in a JSON file (no engine here)
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		static PlayerPrefs() { _ = UnityStandIn.Host.PrefsPath; }

		internal static void Load(string path)
		{
			_values.Clear();
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
			foreach (KeyValuePair<string, JToken> kv in JObject.Parse(File.ReadAllText(path)))
			{
				switch (kv.Value.Type)
				{
					case JTokenType.Integer: _values[kv.Key] = kv.Value.Value<int>(); break;
					case JTokenType.Float: _values[kv.Key] = kv.Value.Value<float>(); break;
					default: _values[kv.Key] = kv.Value.Value<string>(); break;
				}
			}
		}

		public static void Save()
		{
			string path = UnityStandIn.Host.PrefsPath;
			if (string.IsNullOrEmpty(path)) return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(path, JsonConvert.SerializeObject(_values, Formatting.Indented));
		}

		/// <summary>
		/// Every set writes the whole file at once in this stub, unlike Unity, which keeps changes
		/// in memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { _values[key] = value; Save(); }

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => _values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => _values.ContainsKey(key);
		public static void DeleteKey(string key) { if (_values.Remove(key)) Save(); }
	}
}
