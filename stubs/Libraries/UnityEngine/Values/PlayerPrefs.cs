// Stand-in for Unity's UnityEngine.PlayerPrefs: real key/value store kept in PlayerPrefs.json under Application.persistentDataPath,
// loaded on first use (again if that folder changes) and written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                {
                    try
                    {
                        using var r = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None };
                        foreach (var p in JObject.Load(r).Properties())
                        {
                            if (p.Value.Type == JTokenType.Integer) values[p.Name] = p.Value.Value<int>();
                            else if (p.Value.Type == JTokenType.Float) values[p.Name] = p.Value.Value<float>();
                            else if (p.Value.Type == JTokenType.String) values[p.Name] = p.Value.Value<string>();
                        }
                    }
                    catch (JsonException) { }
                }
                return values;
            }
        }

        static void Put(string key, object value) { lock (gate) { Values[key] = value; Write(); } }
        static T Get<T>(string key, T defaultValue) { lock (gate) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
        /// <summary>
        /// The whole file is rewritten after each change. Unity keeps changes in memory and writes
        /// them on Save or on a normal quit.
        /// </summary>
        static void Write() => File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(values, Formatting.Indented));

        public static void SetInt(string key, int value) => Put(key, value);
        public static void SetFloat(string key, float value) => Put(key, value);
        public static void SetString(string key, string value) => Put(key, value ?? "");
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (Values.Remove(key)) Write(); } }
        public static void DeleteAll() { lock (gate) { Values.Clear(); Write(); } }
        public static void Save() { lock (gate) { _ = Values; Write(); } }
    }
}
