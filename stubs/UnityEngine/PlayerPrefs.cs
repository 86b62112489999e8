// Part of the stand-in for the Unity engine.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    // Kept in <persistentDataPath>.prefs/PlayerPrefs.json (loaded on first use, written on every change and on
    // Save): beside the data folder, not in it, as Unity keeps them apart, so a content sync that mirrors the
    // data folder leaves them alone.
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath.TrimEnd('/', '\\') + ".prefs", "PlayerPrefs.json"); } }

        /// <summary>
        /// Not part of Unity's PlayerPrefs: it drops the copy held in memory, so the next access
        /// reads the file from disk again.
        /// </summary>
        internal static void ResetCache() { lock (gate) values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                string path = FilePath;
                if (!File.Exists(path)) return values;
                try
                {
                    JObject root = JObject.Parse(File.ReadAllText(path));
                    foreach (JProperty p in root.Properties())
                    {
                        var entry = p.Value as JObject;
                        if (entry == null) continue;
                        string type = (string)entry["type"];
                        JToken v = entry["value"];
                        if (type == "int") values[p.Name] = (int)v;
                        else if (type == "float") values[p.Name] = (float)v;
                        else values[p.Name] = (string)v;
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
                return values;
            }
        }

        static void Write()
        {
            var root = new JObject();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                root[pair.Key] = new JObject { { "type", type }, { "value", JToken.FromObject(pair.Value) } };
            }
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            File.WriteAllText(temp, root.ToString(Formatting.Indented));
            if (File.Exists(path)) File.Delete(path);
            File.Move(temp, path);
        }

        static void Set(string key, object value)
        {
            lock (gate) { Values[key] = value; Write(); }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            lock (gate) if (Values.TryGetValue(key, out v) && v is int) return (int)v;
            return defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            lock (gate) if (Values.TryGetValue(key, out v) && v is float) return (float)v;
            return defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            lock (gate) if (Values.TryGetValue(key, out v) && v is string) return (string)v;
            return defaultValue;
        }

        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (Values.Remove(key)) Write(); } }
        public static void Save() { lock (gate) Write(); }
    }
}
