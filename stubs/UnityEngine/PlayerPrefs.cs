// Stand-in for Unity's PlayerPrefs: int/float/string values kept in memory and written to a file on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string filePath = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "game.prefs";

        // The file the values live in (env GAME_PREFS, else game.prefs in the current folder).
        public static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                values = null;
            }
        }

        internal static void Reload() { values = null; }

        // Each entry is stored as [type, value]: "i", "f" or "s".
        static Dictionary<string, object> Values()
        {
            if (values == null)
            {
                values = new Dictionary<string, object>();
                if (File.Exists(filePath))
                {
                    Dictionary<string, string[]> stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(filePath));
                    foreach (KeyValuePair<string, string[]> e in stored)
                    {
                        values[e.Key] = e.Value[0] == "i" ? int.Parse(e.Value[1], CultureInfo.InvariantCulture)
                            : e.Value[0] == "f" ? float.Parse(e.Value[1], CultureInfo.InvariantCulture)
                            : (object)e.Value[1];
                    }
                }
            }
            return values;
        }

        public static void Save()
        {
            Dictionary<string, string[]> stored = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, object> e in Values())
            {
                string type = e.Value is int ? "i" : e.Value is float ? "f" : "s";
                stored[e.Key] = new[] { type, Convert.ToString(e.Value, CultureInfo.InvariantCulture) };
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(folder);
            File.WriteAllText(filePath, JsonSerializer.Serialize(stored));
        }

        static void Set(string key, object value)
        {
            Values()[key] = value;
            // Every set writes the whole file at once in this stub, unlike Unity, which keeps
            // changes in memory until Save is called or the application quits.
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            return Values().TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static string GetString(string key) { return Get(key, ""); }
        public static bool HasKey(string key) { return Values().ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Values().Remove(key);
            // Deleting also writes the file at once here, while Unity waits for Save or quit.
            Save();
        }
    }
}
