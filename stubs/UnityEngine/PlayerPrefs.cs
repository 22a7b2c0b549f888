// Stand-in for Unity's PlayerPrefs (the Unity engine is not here): int and string values kept in memory, read from and saved to a JSON file at PlayerPrefs.FilePath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Stored
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static Dictionary<string, object> s_values;   // null until read from the file
        static string s_filePath;

        /// <summary>Host-facing: the file the values are read from (at first use) and saved to. Setting it drops the values in memory.</summary>
        public static string FilePath
        {
            get => s_filePath ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            set
            {
                s_filePath = value;
                s_values = null;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                try
                {
                    if (!File.Exists(FilePath)) return s_values;
                    Stored stored = JsonSerializer.Deserialize<Stored>(File.ReadAllText(FilePath), s_json) ?? new Stored();
                    foreach (var kv in stored.ints ?? new Dictionary<string, int>()) s_values[kv.Key] = kv.Value;
                    foreach (var kv in stored.strings ?? new Dictionary<string, string>()) s_values[kv.Key] = kv.Value;
                }
                catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
                {
                    Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
                }
                return s_values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            var stored = new Stored();
            foreach (var kv in Values)
            {
                if (kv.Value is int i) stored.ints[kv.Key] = i;
                else stored.strings[kv.Key] = (string)kv.Value;
            }
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(stored, s_json));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogError("PlayerPrefs: could not save " + FilePath + ": " + e.Message);
            }
        }

        // Drops the values in memory (not saved); they are read again from the file at next use.
        internal static void Reset() => s_values = null;
    }
}
