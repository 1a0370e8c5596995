// Stand-in for UnityEngine's PlayerPrefs: kept in PlayerPrefs.json under Application.persistentDataPath (the engine is not available here).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store Data
		{
			get
			{
				if (store == null) Load();
				return store;
			}
		}

		internal static void Load()
		{
			store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
		}

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }

		static void Remove(string key)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
		}

		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

		// Every change is written at once, so a run that ends without Save keeps it too.
		public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; Save(); }

		// A key missing or saved as another type reads as 0 or "".
		public static int GetInt(string key) { return Data.ints.TryGetValue(key, out int v) ? v : 0; }
		public static float GetFloat(string key) { return Data.floats.TryGetValue(key, out float v) ? v : 0f; }
		public static string GetString(string key) { return Data.strings.TryGetValue(key, out string v) ? v : ""; }
	}
}
