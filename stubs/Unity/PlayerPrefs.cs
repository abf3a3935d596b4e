// Stand-in for Unity's PlayerPrefs: typed values kept in a JSON file whose path is a host setting (FilePath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly JsonSerializerOptions s_WriteOptions = new JsonSerializerOptions { WriteIndented = true };
        private static string s_FilePath;
        private static Dictionary<string, object> s_Values;

        // Default: the GAME_PREFS_FILE environment variable, else playerprefs.json in the current directory.
        public static string FilePath
        {
            get
            {
                if (s_FilePath == null)
                {
                    var fromEnvironment = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
                    s_FilePath = string.IsNullOrEmpty(fromEnvironment) ? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.json") : fromEnvironment;
                }
                return s_FilePath;
            }
            set
            {
                s_FilePath = value;
                s_Values = null;
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = Load(FilePath);
                }
                return s_Values;
            }
        }

        private static Dictionary<string, object> Load(string path)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return values;
            }
            var root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
            if (root == null)
            {
                return values;
            }
            foreach (var pair in root)
            {
                var entry = pair.Value as JsonObject;
                if (entry == null)
                {
                    continue;
                }
                var type = (string)entry["type"];
                var value = entry["value"];
                values[pair.Key] = type switch
                {
                    "int" => value.GetValue<int>(),
                    "float" => value.GetValue<float>(),
                    _ => (object)value.GetValue<string>()
                };
            }
            return values;
        }

        public static void Save()
        {
            var root = new JsonObject();
            foreach (var pair in Values)
            {
                root[pair.Key] = pair.Value switch
                {
                    int i => new JsonObject { ["type"] = "int", ["value"] = i },
                    float f => new JsonObject { ["type"] = "float", ["value"] = f },
                    _ => new JsonObject { ["type"] = "string", ["value"] = (string)pair.Value }
                };
            }
            var directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(FilePath, root.ToJsonString(s_WriteOptions));
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Every Set rewrites the whole file at once, while Unity holds changes in memory and
            // writes them on Save or when the application quits.
            Save();
        }

        private static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Values.ContainsKey(key);
    }
}
