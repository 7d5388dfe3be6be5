// Stands in for the engine's global services: Debug, Application, Screen, Time, PlayerPrefs and Input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object argMessage) => Engine.Log?.Invoke(Convert.ToString(argMessage));
        public static void LogError(object argMessage) => Engine.Log?.Invoke("Error: " + argMessage);
        public static void LogException(Exception argException)
        {
            while (argException is System.Reflection.TargetInvocationException && argException.InnerException != null) argException = argException.InnerException;
            Engine.Log?.Invoke("Exception: " + argException);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public static string version => StandIn.Version;
        /// <summary>
        /// The platform is fixed at LinuxPlayer in this stub, whereas Unity reports the platform
        /// the player is actually running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = -1;
        // The folder that holds "Resources": the copied one beside the running assembly.
        public static string dataPath => Resources.Root == null ? AppContext.BaseDirectory.TrimEnd('/', '\\') : Path.GetDirectoryName(Resources.Root.TrimEnd('/', '\\'));
        public static bool IsQuitting { get; internal set; }
        public static void Quit() { IsQuitting = true; Debug.Log("Application.Quit"); Engine.Quit(); }
        /// <summary>
        /// In this stub the URL is only logged; Unity passes it to the system to open.
        /// </summary>
        public static void OpenURL(string argUrl) => Debug.Log("Application.OpenURL " + argUrl);
    }

    public static class Screen
    {
        /// <summary>
        /// In this stub these are writable fields preset to a 1080 by 1920 portrait size, whereas
        /// Unity's Screen.width and Screen.height are read-only and report the real window or
        /// display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;

        internal static void Advance(float argDelta)
        {
            unscaledDeltaTime = argDelta;
            unscaledTime += argDelta;
            deltaTime = argDelta * Math.Max(0, timeScale);
            time += deltaTime;
            smoothDeltaTime = frameCount == 0 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
            frameCount++;
        }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = smoothDeltaTime = 0; frameCount = 0; timeScale = 1; }
    }

    // Kept in StandIn.DataFolder/PlayerPrefs.txt, one "key<TAB>type<TAB>value" a line; written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string FilePath => Path.Combine(StandIn.DataFolder, "PlayerPrefs.txt");
        static Dictionary<string, object> Values { get { if (_values == null) Reload(); return _values; } }

        // Forgets what was read; the next call reads the file of the current DataFolder.
        internal static void Forget() => _values = null;
        // Reads the file again (tests use it to stand for a new run).
        public static void Reload()
        {
            _values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var parts = line.Split('\t');
                if (parts.Length < 3) continue;
                string value = Unescape(string.Join("\t", parts.Skip(2)));
                _values[Unescape(parts[0])] = parts[1] == "i" ? int.Parse(value) : parts[1] == "f" ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : (object)value;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        public static void Save()
        {
            Directory.CreateDirectory(StandIn.DataFolder);
            File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" +
                Escape(p.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
        public static IEnumerable<KeyValuePair<string, object>> All => Values;
        public static bool HasKey(string argKey) => Values.ContainsKey(argKey);
        /// <summary>
        /// Each setter here writes the whole file at once through Save. Unity's PlayerPrefs keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string argKey, int argValue) { Values[argKey] = argValue; Save(); }
        public static void SetString(string argKey, string argValue) { Values[argKey] = argValue ?? ""; Save(); }
        public static int GetInt(string argKey, int argDefault = 0) => Values.TryGetValue(argKey, out var v) && v is int i ? i : argDefault;
        public static string GetString(string argKey, string argDefault = "") => Values.TryGetValue(argKey, out var v) && v is string s ? s : argDefault;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    // Touches and keys are set by the host for one frame; Engine.Step clears the keys and moves
    // Began/Moved touches on to Stationary after the frame.
    public static class Input
    {
        static readonly List<Touch> _touches = new List<Touch>();
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        public static int touchCount => _touches.Count;
        public static Touch GetTouch(int argIndex) => _touches[argIndex];
        public static bool anyKeyDown => _keysDown.Count > 0;
        public static bool GetKeyDown(KeyCode argKey) => _keysDown.Contains(argKey);

        public static void SetTouch(Vector2 argPosition, TouchPhase argPhase, int argFingerId = 0)
        {
            int i = _touches.FindIndex(t => t.fingerId == argFingerId);
            var touch = new Touch { position = argPosition, phase = argPhase, fingerId = argFingerId, deltaPosition = i >= 0 ? argPosition - _touches[i].position : Vector2.zero };
            if (i >= 0) _touches[i] = touch; else _touches.Add(touch);
        }
        public static void SetKeyDown(KeyCode argKey) => _keysDown.Add(argKey);

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < _touches.Count; i++)
            {
                var t = _touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                _touches[i] = t;
            }
        }
        internal static void Reset() { _touches.Clear(); _keysDown.Clear(); }
    }
}
