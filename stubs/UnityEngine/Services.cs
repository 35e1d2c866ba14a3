// Stand-in for Unity's static services: Time, Input (fed by the host through Engine), Screen, Application, Debug,
// SystemInfo, PlayerPrefs (kept in memory and saved to Engine.PlayerPrefsPath) and SceneManagement.SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static readonly Queue<(Vector2, bool)> mouseQueue = new Queue<(Vector2, bool)>();
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool held, down, up;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only the left button (0) is tracked, and any other button reads false here, while Unity
        /// reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        // One queued mouse state per frame, so a press and a release never fall in the same frame.
        internal static void NextFrame()
        {
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            bool was = held;
            if (mouseQueue.Count > 0)
            {
                var (p, h) = mouseQueue.Dequeue();
                mousePosition = p;
                held = h;
            }
            down = held && !was;
            up = !held && was;
        }

        internal static void Clear()
        {
            mouseQueue.Clear();
            pendingKeys.Clear();
            keysDown.Clear();
            held = down = up = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// This stub gives a fixed 1080 by 1920 size; Unity reports the current screen or window
        /// size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        /// <summary>
        /// Always false here; in Unity it is true when running inside the editor.
        /// </summary>
        public static bool isEditor => false;
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception)
        {
            while (exception is System.Reflection.TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
            string at = exception.StackTrace?.Split('\n')[0].Trim();
            Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + (at == null ? "" : " (" + at + ")"));
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Engine.DeviceId;
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s = new Store();

        public static int GetInt(string key, int defaultValue = 0) => s.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => s.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => s.Ints.ContainsKey(key) || s.Strings.ContainsKey(key);

        public static void SetInt(string key, int value) => Set(s.Ints, key, value);
        public static void SetString(string key, string value) => Set(s.Strings, key, value);

        static void Set<T>(Dictionary<string, T> into, string key, T value)
        {
            Remove(key);
            into[key] = value;
            // Each SetInt, SetString and DeleteKey writes the file at once here, whereas Unity
            // keeps changes in memory until Save is called or the application quits.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void Save()
        {
            if (Engine.PlayerPrefsPath != null) File.WriteAllText(Engine.PlayerPrefsPath, JsonSerializer.Serialize(s));
        }

        static void Remove(string key)
        {
            s.Ints.Remove(key);
            s.Strings.Remove(key);
        }

        internal static void Load()
        {
            string path = Engine.PlayerPrefsPath, json = path != null && File.Exists(path) ? File.ReadAllText(path) : "";
            s = json.Trim().Length > 0 ? JsonSerializer.Deserialize<Store>(json) : new Store();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Deferred to the end of the frame (or the start of the next Step when called outside one), as in Unity.
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
