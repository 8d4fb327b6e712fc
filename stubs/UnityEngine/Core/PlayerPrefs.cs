// Stand-in for Unity's PlayerPrefs: typed keys kept in a file in persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_Store;
        private static string s_File;

        private static Store Data
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Store == null || s_File != file)
                {
                    s_File = file;
                    s_Store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return s_Store;
            }
        }

        /// <summary>
        /// Every Set call rewrites the whole file at once, so Save only repeats that write. Unity
        /// keeps changes in memory and writes them to disk on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Store data = Data; Remove(data, key); data.ints[key] = value; Write(data); }
        public static void SetFloat(string key, float value) { Store data = Data; Remove(data, key); data.floats[key] = value; Write(data); }
        public static void SetString(string key, string value) { Store data = Data; Remove(data, key); data.strings[key] = value; Write(data); }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static bool HasKey(string key)
        {
            Store data = Data;
            return data.ints.ContainsKey(key) || data.floats.ContainsKey(key) || data.strings.ContainsKey(key);
        }

        public static void Save() => Write(Data);

        // Writes the store just taken from Data (s_File is its file).
        private static void Write(Store data) => File.WriteAllText(s_File, JsonSerializer.Serialize(data));

        private static void Remove(Store data, string key)
        {
            data.ints.Remove(key);
            data.floats.Remove(key);
            data.strings.Remove(key);
        }
    }
}
