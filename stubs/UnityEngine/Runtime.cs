// Stand-in for the Unity engine: Time, Random, Input, KeyCode, Screen, Application, Debug/ILogger and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 1f / 30f;
        internal static bool inFixed;
        static float scale = 1;
        static double realtime, now, unscaledNow, levelNow;
        /// <summary>Scaled seconds since the start, kept in double so that waits end on the frame they should.</summary>
        internal static double timeAsDouble => now;
        public static float time => (float)now;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        static float frameDelta;
        public static float unscaledTime => (float)unscaledNow;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = FrameLength;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedTime { get; internal set; }
        public static float smoothDeltaTime => frameDelta;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }
        public static float timeSinceLevelLoad { get => (float)levelNow; internal set => levelNow = value; }
        public static float realtimeSinceStartup => (float)realtime;
        public static double realtimeSinceStartupAsDouble => realtime;
        public static int frameCount { get; private set; }
        public static int captureFramerate { get; set; }
        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = FrameLength; frameDelta = FrameLength * scale;
            const double F = 1.0 / 30; now += F * scale; unscaledNow += F; realtime += F; levelNow += F * scale;
        }
        internal static void ResetClock()
        {
            scale = 1; realtime = now = unscaledNow = levelNow = 0; fixedTime = 0;
            frameDelta = unscaledDeltaTime = 0; fixedDeltaTime = FrameLength; frameCount = 0; inFixed = false;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        internal static void Reseed() => rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        /// <summary>0..1, both ends included.</summary>
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
            if (minInclusive == maxExclusive) return minInclusive;
            return maxExclusive + 1 + rng.Next(0, minInclusive - maxExclusive);
        }
        public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
        public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-4f); return v.normalized; } }
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
        public static Color ColorHSV() => new Color(value, value, value, 1);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Equals = 61, Question = 63, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition => StandInEngine.MousePosition;
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && StandInEngine.mouseNow[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && StandInEngine.mouseNow[button] && !StandInEngine.mousePrev[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && !StandInEngine.mouseNow[button] && StandInEngine.mousePrev[button];
        static int Mouse(KeyCode k) => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 ? k - KeyCode.Mouse0 : -1;
        public static bool GetKey(KeyCode key) => Mouse(key) >= 0 ? GetMouseButton(Mouse(key)) : StandInEngine.keysNow.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Mouse(key) >= 0 ? GetMouseButtonDown(Mouse(key)) : StandInEngine.keysNow.Contains(key) && !StandInEngine.keysPrev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Mouse(key) >= 0 ? GetMouseButtonUp(Mouse(key)) : !StandInEngine.keysNow.Contains(key) && StandInEngine.keysPrev.Contains(key);
        static KeyCode Parse(string name)
        {
            name = name.Trim().ToLowerInvariant();
            switch (name) { case "escape": return KeyCode.Escape; case "space": return KeyCode.Space; case "return": case "enter": return KeyCode.Return; case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow; case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow; }
            if (name.Length == 1 && char.IsLetterOrDigit(name[0])) return name[0] >= 'a' ? (KeyCode)name[0] : KeyCode.Alpha0 + (name[0] - '0');
            return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
        }
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool anyKey => StandInEngine.keysNow.Count > 0 || GetMouseButton(0) || GetMouseButton(1) || GetMouseButton(2);
        public static bool anyKeyDown { get { foreach (var k in StandInEngine.keysNow) if (!StandInEngine.keysPrev.Contains(k)) return true; return GetMouseButtonDown(0) || GetMouseButtonDown(1) || GetMouseButtonDown(2); } }
        public static float GetAxisRaw(string axis)
        {
            bool H = axis == "Horizontal", V = axis == "Vertical";
            if (!H && !V) return 0;
            float p = (GetKey(H ? KeyCode.RightArrow : KeyCode.UpArrow) || GetKey(H ? KeyCode.D : KeyCode.W)) ? 1 : 0;
            float n = (GetKey(H ? KeyCode.LeftArrow : KeyCode.DownArrow) || GetKey(H ? KeyCode.A : KeyCode.S)) ? 1 : 0;
            return p - n;
        }
        public static float GetAxis(string axis) => GetAxisRaw(axis);
        public static bool GetButton(string name) => name == "Fire1" ? GetMouseButton(0) : name == "Jump" && GetKey(KeyCode.Space);
        public static bool GetButtonDown(string name) => name == "Fire1" ? GetMouseButtonDown(0) : name == "Jump" && GetKeyDown(KeyCode.Space);
        public static bool GetButtonUp(string name) => name == "Fire1" ? GetMouseButtonUp(0) : name == "Jump" && GetKeyUp(KeyCode.Space);
        public static int touchCount => 0;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static string inputString => "";
    }

    public static class Screen
    {
        public static int width => StandInEngine.ScreenWidth;
        public static int height => StandInEngine.ScreenHeight;
        public static float dpi => 96;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static void SetResolution(int width, int height, bool fullscreen) { StandInEngine.ScreenWidth = width; StandInEngine.ScreenHeight = height; fullScreen = fullscreen; }
    }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { English = 10, Polish = 30, ChineseSimplified = 40, Unknown = 43 }

    public static class Application
    {
        static bool settingsRead;
        static string saveDir;
        static NetworkReachability reach = NetworkReachability.ReachableViaLocalAreaNetwork;
        internal static void EnsureSettings() { if (!settingsRead) ReadSettings(); }
        /// <summary>GAME_SAVE_DIR gives persistentDataPath (default "./save"); GAME_OFFLINE=1/true makes the device offline.</summary>
        internal static void ReadSettings()
        {
            settingsRead = true;
            var dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
            saveDir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : dir);
            Directory.CreateDirectory(saveDir);
            var off = (Environment.GetEnvironmentVariable("GAME_OFFLINE") ?? "").Trim().ToLowerInvariant();
            reach = off == "1" || off == "true" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        public static string persistentDataPath { get { EnsureSettings(); return saveDir.Replace('\\', '/'); } }
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string temporaryCachePath => Path.GetTempPath().Replace('\\', '/');
        public static NetworkReachability internetReachability { get { EnsureSettings(); return reach; } }
        public static void OpenURL(string url) => StandInEngine.Print("OpenURL: " + url);
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode) { StandInEngine.Print("Quit"); StandInEngine.QuitRequested = true; }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string version => "1.0";
        public static string unityVersion => "2019.4.0f1";
        public static string productName => "Game";
        public static string companyName => "DefaultCompany";
        public static string identifier => "com.DefaultCompany.Game";
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }
    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(object message);
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
        void LogException(Exception exception);
        void LogFormat(LogType logType, string format, params object[] args);
    }
    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public bool IsLogTypeAllowed(LogType t) => logEnabled && (t == LogType.Exception || filterLogType == LogType.Exception || t <= filterLogType);
        static string Text(object m) => m == null ? "Null" : m is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : m.ToString();
        public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler?.LogFormat(logType, null, "{0}", Text(message)); }
        public void Log(LogType logType, object message, Object context) => Log(logType, message);
        public void Log(object message) => Log(LogType.Log, message);
        public void Log(string tag, object message) => Log(LogType.Log, tag + ": " + Text(message));
        public void LogWarning(string tag, object message) => Log(LogType.Warning, tag + ": " + Text(message));
        public void LogError(string tag, object message) => Log(LogType.Error, tag + ": " + Text(message));
        public void LogException(Exception exception) => LogException(exception, null);
        public void LogException(Exception exception, Object context) { if (logEnabled) logHandler?.LogException(exception, context); }
        public void LogFormat(LogType logType, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler?.LogFormat(logType, null, format, args); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) => LogFormat(logType, format, args);
    }
    sealed class PrintLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args) => StandInEngine.Print(string.Format(CultureInfo.InvariantCulture, format, args));
        public void LogException(Exception e, Object context)
        {
            var stack = (e.StackTrace ?? "").Split('\n');
            StandInEngine.Print($"{e.GetType().Name}: {e.Message}" + (stack.Length > 0 && stack[0].Length > 0 ? "\n" + string.Join("\n", stack, 0, Math.Min(6, stack.Length)).TrimEnd() : ""));
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger(new PrintLogHandler());
        [Obsolete("Debug.logger is obsolete. Please use Debug.unityLogger instead")]
        public static ILogger logger => unityLogger;
        public static bool isDebugBuild => true;
        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => unityLogger.LogException(exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Log, format, args);
        public static void LogWarningFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Warning, format, args);
        public static void LogErrorFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Error, format, args);
        public static void Assert(bool condition) { if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
        public static void Break() { }
    }

    /// <summary>Kept in one text file (playerprefs.txt) under persistentDataPath; written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, (char type, string value)> data;
        static string file;
        internal static void Reload()
        {
            data = new Dictionary<string, (char, string)>();
            file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
            {
                var parts = line.Split('\t');
                if (parts.Length == 3 && parts[0].Length == 1) data[Unescape(parts[1])] = (parts[0][0], Unescape(parts[2]));
            }
        }
        static Dictionary<string, (char type, string value)> Data { get { if (data == null) Reload(); return data; } }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data) sb.Append(kv.Value.type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var tmp = file + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), Encoding.UTF8);
            File.Move(tmp, file, true);
        }
        static void Set(string key, char type, string value) { Data[key] = (type, value); Write(); }
        static bool Get(string key, char type, out string value)
        {
            value = null;
            if (key == null || !Data.TryGetValue(key, out var v) || v.type != type) return false;
            value = v.value; return true;
        }
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's', out var v) ? v : defaultValue;
        public static bool HasKey(string key) => key != null && Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (key != null && Data.Remove(key)) Write(); }
        public static void DeleteAll() { Data.Clear(); Write(); }
        public static void Save() => Write();
    }
}
