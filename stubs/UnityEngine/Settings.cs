// Stand-in for the Unity engine's settings, stored preferences and log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Kept in a file in the working directory, so that values survive a restart.</summary>
    public static class PlayerPrefs
    {
        const string Path = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(Path)
            ? File.ReadAllLines(Path).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key) => Prefs.TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
        public static float GetFloat(string key) => Prefs.TryGetValue(key, out var value) ? float.Parse(value, CultureInfo.InvariantCulture) : 0f;
        public static void SetInt(string key, int value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Prefs[key] = value.ToString("R", CultureInfo.InvariantCulture);
        /// <summary>
        /// Values reach the file only through Save, whereas Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(Path, Prefs.Select(pair => pair.Key + "=" + pair.Value));

        public static void DeleteAll()
        {
            Prefs.Clear();
            File.Delete(Path);
        }
    }

    /// <summary>Reads the layer names from ProjectSettings/TagManager.asset beside the build.</summary>
    public struct LayerMask
    {
        static string[] layers;

        public static int NameToLayer(string layerName)
        {
            layers ??= File.ReadLines(System.IO.Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
                .SkipWhile(line => line.Trim() != "layers:").Skip(1)
                .TakeWhile(line => line.TrimStart().StartsWith("-"))
                .Select(line => line.Trim().TrimStart('-').Trim()).ToArray();
            return Array.IndexOf(layers, layerName);
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }
}
