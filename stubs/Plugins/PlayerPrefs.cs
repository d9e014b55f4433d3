// Stand-in for the PreviewLabs PlayerPrefs plugin: a key/value store held in memory and flushed to one JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace PreviewLabs {
	public static class PlayerPrefs {
		static string filePath = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DDD_SAVE")) ? "playerprefs.json" : Environment.GetEnvironmentVariable("DDD_SAVE");
		static Dictionary<string, string> store;

		// Setting the path drops the cache, so the next access loads that file.
		public static string FilePath {
			get { return filePath; }
			set { filePath = value; store = null; }
		}

		static Dictionary<string, string> Store {
			get {
				if (store == null)
					store = File.Exists(filePath) ? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(filePath)) : new Dictionary<string, string>();
				return store;
			}
		}

		public static void SetString(string key, string value) {
			Store[key] = value;
		}

		public static string GetString(string key, string defaultValue) {
			string v;
			return Store.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void DeleteKey(string key) {
			Store.Remove(key);
		}

		public static void DeleteAll() {
			Store.Clear();
		}

		public static void Flush() {
			File.WriteAllText(filePath, JsonMapper.ToJson(Store));
		}
	}
}
