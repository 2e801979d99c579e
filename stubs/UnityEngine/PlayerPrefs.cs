// Stand-in for UnityEngine.PlayerPrefs: kept in memory and saved to a file under
// Application.persistentDataPath on Save() and at quit, loaded from there on first use.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath
        {
            get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                string path = FilePath;
                if (path != null && File.Exists(path))
                {
                    Dictionary<string, JsonElement> stored = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
                    foreach (KeyValuePair<string, JsonElement> kv in stored)
                    {
                        JsonElement e = kv.Value;
                        if (e.ValueKind == JsonValueKind.String) values[kv.Key] = e.GetString();
                        else if (e.TryGetProperty("f", out JsonElement f)) values[kv.Key] = f.GetSingle();
                        else values[kv.Key] = e.GetProperty("i").GetInt32();
                    }
                }
                return values;
            }
        }

        internal static void Unload() { values = null; }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            string path = FilePath;
            if (path == null || values == null) return;
            Dictionary<string, object> stored = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> kv in values)
            {
                if (kv.Value is int i) stored[kv.Key] = new Dictionary<string, int> { { "i", i } };
                else if (kv.Value is float f) stored[kv.Key] = new Dictionary<string, float> { { "f", f } };
                else stored[kv.Key] = kv.Value;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(stored));
        }
    }
}
