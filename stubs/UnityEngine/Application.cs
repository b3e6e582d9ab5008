// Stand-in for Unity's Application, Screen, Time, Debug and PlayerPrefs (not Unity). PlayerPrefs are kept in a
// plain text file under the user's home folder (~/.config/unity3d/prefs.txt, one "key=value" a line), as Unity
// keeps its prefs file, and written when the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, OSXWebPlayer, WindowsWebPlayer = 5, LinuxPlayer = 13 }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string srcValue = string.Empty;
        public static bool isWebPlayer { get { return platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer; } }

        /// Ends the loop after this frame; every behaviour then gets OnApplicationQuit.
        public static void Quit() { Engine.quitRequested = true; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        static readonly Resolution[] modes =
        {
            new Resolution { width = 640, height = 480 },
            new Resolution { width = 800, height = 600 },
            new Resolution { width = 1024, height = 768 }
        };
        static Resolution current = modes[2];

        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
        public static Resolution currentResolution { get { return current; } }
        public static int width { get { return current.width; } }
        public static int height { get { return current.height; } }
        public static bool lockCursor;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            current = new Resolution { width = width, height = height };
            Debug.Log("Screen: " + width + "x" + height + (fullscreen ? " fullscreen" : ""));
        }
    }

    public static class Time
    {
        internal static float unscaledDelta;
        internal static bool inFixedStep;
        public static float time;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : unscaledDelta; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return Path.Combine(Path.Combine(Path.Combine(home, ".config"), "unity3d"), "prefs.txt");
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
                    }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : string.Empty; }

        public static int GetInt(string key)
        {
            int i;
            return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0;
        }

        public static float GetFloat(string key)
        {
            float f;
            return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
        }

        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FilePath, lines.ToArray());
        }
    }
}
