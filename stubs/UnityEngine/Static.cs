// Stands in for the Unity engine: Time, Input, PlayerPrefs, Application, Debug, Screen, SystemInfo and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using StandIn;

namespace UnityEngine
{
    /// <summary>Game time advances a fixed step a frame, scaled by timeScale; real time by the same step unscaled.</summary>
    public static partial class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// fixedTime simply equals time here, while in Unity it is the time of the latest
        /// fixed-update step; realtimeSinceStartup likewise counts the fed steps instead of
        /// wall-clock time.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = 0f; frameCount = 0;
        }
    }

    /// <summary>Keys and buttons as the start feeds them, frame by frame.</summary>
    public static partial class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _fed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        /// <summary>The start's side: which keys (mouse buttons are Mouse0..) are held from the next frame on.</summary>
        public static void Feed(KeyCode key, bool held) { if (held) _fed.Add(key); else _fed.Remove(key); }

        internal static void BeginFrame()
        {
            _down.Clear();
            foreach (KeyCode k in _fed) if (!_held.Contains(k)) _down.Add(k);
            _held.Clear(); _held.UnionWith(_fed);
        }

        internal static void Reset() { _held.Clear(); _fed.Clear(); _down.Clear(); }

        /// <summary>The start names the objects it clicks, so the pointer stays at the screen's corner.</summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        /// <summary>
        /// An unknown key name maps to KeyCode.None and so reads false, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyOf(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        /// <summary>The joysticks attached: the one the setting GAME_JOYSTICK names, none when unset.</summary>
        public static string[] GetJoystickNames() { string pad = Settings.Get("GAME_JOYSTICK"); return pad == null ? new string[0] : new[] { pad }; }
        public static void ResetInputAxes() { _down.Clear(); _held.Clear(); }

        /// <summary>Buttons as a default input setup names them.</summary>
        public static bool GetButton(string name) { return ButtonKeys(name).Any(GetKey); }
        /// <summary>
        /// A name outside these cases gives no keys, so GetButton returns false, where Unity throws
        /// an ArgumentException for a button that is not set up.
        /// </summary>
        static KeyCode[] ButtonKeys(string name)
        {
            switch (name)
            {
                case "Submit": case "OK": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 };
                case "Cancel": return new[] { KeyCode.Escape, KeyCode.JoystickButton1 };
                case "Jump": return new[] { KeyCode.Space };
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
                default: return new KeyCode[0];
            }
        }

        /// <summary>
        /// Unity smooths GetAxis toward the raw value by the axis's sensitivity and gravity; this
        /// returns the raw -1, 0 or 1 at once.
        /// </summary>
        public static float GetAxis(string name) { return GetAxisRaw(name); }
        public static float GetAxisRaw(string name)
        {
            switch (name)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                // An unknown axis gives 0 here; Unity throws an ArgumentException.
                default: return 0f;
            }
        }

        /// <summary>A key by its name: "a", "space", "escape", "return", "up", "left", "[1]" ... or a KeyCode name.</summary>
        public static KeyCode KeyOf(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.Return;
                case "esc": return KeyCode.Escape;
            }
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            KeyCode key;
            return Enum.TryParse(name, true, out key) ? key : KeyCode.None;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19,
    }

    /// <summary>Kept in a file "PlayerPrefs.txt" under persistentDataPath, written on Save.</summary>
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), value = Unescape(p[2]);
                        _values[key] = p[0] == "i" ? int.Parse(value) : p[0] == "f" ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : (object)value;
                    }
                return _values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char n = s[++i];
                b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
            }
            return b.ToString();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int fallback) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : fallback; }
        public static float GetFloat(string key, float fallback) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : fallback; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string fallback) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : fallback; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
                Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
        }

        /// <summary>Forgets the values in memory, so the next read comes from the file (a new run).</summary>
        public static void Reload() { _values = null; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, Unknown = 42 }

    public static partial class Application
    {
        static string _dataPath;

        /// <summary>The folder the setting GAME_DATA names, by default ".gamedata" in the project's folder.</summary>
        public static string persistentDataPath
        {
            get { return _dataPath ?? (_dataPath = Path.GetFullPath(Settings.Get("GAME_DATA", Path.Combine(ProjectFolder.Root, ".gamedata")))); }
        }
        internal static void ForgetDataPath() { _dataPath = null; }

        /// <summary>The phone platform the game was built for.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>The device's language, from the setting GAME_LANGUAGE (English by default).</summary>
        public static SystemLanguage systemLanguage
        {
            get { SystemLanguage language; return Enum.TryParse(Settings.Get("GAME_LANGUAGE", "English"), out language) ? language : SystemLanguage.Unknown; }
        }
        public static int targetFrameRate = 30;

        /// <summary>Reachable when the setting GAME_ONLINE is 1.</summary>
        public static NetworkReachability internetReachability
        {
            get { return Settings.Get("GAME_ONLINE", "0") == "1" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static void LoadLevel(int index) { Engine.RequestScene(index); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestScene(name); }
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// Only logs the address; nothing is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static void CaptureScreenshot(string fileName)
        {
            // Writes an empty file at once, where Unity writes a PNG image of the screen at the
            // end of the frame.
            File.WriteAllBytes(Path.IsPathRooted(fileName) ? fileName : Path.Combine(persistentDataPath, fileName), new byte[0]);
        }
    }

    public static partial class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static partial class Screen
    {
        /// <summary>
        /// Writable fields with fixed values here; in Unity width and height are read-only
        /// properties reporting the real screen.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static float dpi = 160f;
    }

    public static partial class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceUniqueIdentifier { get { return Settings.Get("GAME_DEVICE_ID", "standin-device"); } }
    }

    public static partial class Gizmos
    {
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the icon in the scene view.
        /// </summary>
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static partial class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
}

namespace StandIn
{
    /// <summary>The project's folder: the one holding Resources/ and the solution, found upwards from here.</summary>
    public static class ProjectFolder
    {
        static string _root;
        public static string Root
        {
            get
            {
                if (_root != null) return _root;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (File.Exists(Path.Combine(d.FullName, "Game.slnx"))) return _root = d.FullName;
                return _root = Directory.GetCurrentDirectory();
            }
        }
        public static string Resources { get { return Path.GetFullPath(Settings.Get("GAME_RESOURCES", Path.Combine(Root, "Resources"))); } }
    }
}
