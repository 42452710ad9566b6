// Stand-in for the Unity engine: Time, Random, Input, KeyCode, Screen, Application, Debug/ILogger and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine;

public static class Time
{
    internal const float FrameLength = 1f / 30f;
    internal static bool inFixed;
    static float scale = 1, frameDelta;
    static double realtime, now, levelNow;
    // scaled seconds since the start, kept in double so that waits end on the frame they should
    internal static double timeAsDouble => now;
    public static float time => (float)now;
    public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
    public static float unscaledDeltaTime { get; private set; }
    public static float fixedDeltaTime { get; set; } = FrameLength;
    public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }
    public static float timeSinceLevelLoad { get => (float)levelNow; internal set => levelNow = value; }
    public static float realtimeSinceStartup => (float)realtime;
    internal static double realtimeSinceStartupAsDouble => realtime;
    public static int frameCount { get; private set; }
    /// <summary>
    /// Each frame advances the clocks by exactly 1/30 s, times timeScale for the scaled ones,
    /// however much wall time passed, unlike Unity, which measures the real frame time.
    /// </summary>
    internal static void BeginFrame()
    {
        frameCount++;
        unscaledDeltaTime = FrameLength;
        frameDelta = FrameLength * scale;
        const double F = 1.0 / 30;
        now += F * scale;
        realtime += F;
        levelNow += F * scale;
    }
    internal static void ResetClock()
    {
        scale = 1;
        realtime = now = levelNow = 0;
        frameDelta = unscaledDeltaTime = 0;
        fixedDeltaTime = FrameLength;
        frameCount = 0;
        inFixed = false;
    }
}

public static class Random
{
    static System.Random rng = new System.Random();
    internal static void Reseed() => rng = new System.Random();
    /// <summary>
    /// Seeds System.Random, so a given seed yields other numbers than Unity's generator gives for
    /// the same seed.
    /// </summary>
    public static void InitState(int seed) => rng = new System.Random(seed);
    // 0..1, both ends included
    public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    public static int Range(int minInclusive, int maxExclusive)
    {
        if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
        if (minInclusive == maxExclusive) return minInclusive;
        return maxExclusive + 1 + rng.Next(0, minInclusive - maxExclusive);
    }
}

public enum KeyCode { Escape = 27, Mouse0 = 323, Mouse1, Mouse2 }

public static class Input
{
    public static Vector3 mousePosition => StandInEngine.MousePosition;
    public static bool GetMouseButton(int button) => button >= 0 && button < 3 && StandInEngine.mouseNow[button];
    public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && StandInEngine.mouseNow[button] && !StandInEngine.mousePrev[button];
    public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && !StandInEngine.mouseNow[button] && StandInEngine.mousePrev[button];
    public static bool GetKeyDown(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2
        ? GetMouseButtonDown(key - KeyCode.Mouse0)
        : StandInEngine.keysNow.Contains(key) && !StandInEngine.keysPrev.Contains(key);
}

public static class Screen
{
    public static int width => StandInEngine.ScreenWidth;
    public static int height => StandInEngine.ScreenHeight;
}

public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

public static class Application
{
    static bool settingsRead;
    static string saveDir;
    static NetworkReachability reach = NetworkReachability.ReachableViaLocalAreaNetwork;
    internal static void EnsureSettings() { if (!settingsRead) ReadSettings(); }
    // GAME_SAVE_DIR gives persistentDataPath (default "./save"); GAME_OFFLINE=1/true makes the device offline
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
    public static NetworkReachability internetReachability { get { EnsureSettings(); return reach; } }
    /// <summary>
    /// Only prints the URL, unlike Unity, which opens it.
    /// </summary>
    public static void OpenURL(string url) => StandInEngine.Print("OpenURL: " + url);
    /// <summary>
    /// Only prints and raises QuitRequested, which stops StandInEngine.RunFrames, where a Unity
    /// player would close.
    /// </summary>
    public static void Quit() { StandInEngine.Print("Quit"); StandInEngine.QuitRequested = true; }
    public static int targetFrameRate { get; set; } = -1;
}

public enum LogType { Error = 0, Warning = 2, Log = 3 }
public interface ILogger
{
    bool logEnabled { get; set; }
    void Log(LogType logType, object message);
    void LogException(Exception exception);
}
sealed class PrintLogger : ILogger
{
    public bool logEnabled { get; set; } = true;
    static string Text(object m) => m == null ? "Null" : m is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : m.ToString();
    /// <summary>
    /// The log type is ignored, so errors, warnings and plain logs all print the same bare line,
    /// unlike Unity, which marks each entry with its type and a stack trace.
    /// </summary>
    public void Log(LogType logType, object message) { if (logEnabled) StandInEngine.Print(Text(message) ?? ""); }
    public void LogException(Exception e)
    {
        if (!logEnabled) return;
        var stack = (e.StackTrace ?? "").Split('\n');
        // Keeps at most the first six stack-trace lines, where Unity logs the whole trace.
        StandInEngine.Print($"{e.GetType().Name}: {e.Message}" + (stack[0].Length > 0 ? "\n" + string.Join("\n", stack, 0, Math.Min(6, stack.Length)).TrimEnd() : ""));
    }
}

public static class Debug
{
    public static ILogger unityLogger { get; } = new PrintLogger();
    public static ILogger logger => unityLogger;
    public static void Log(object message) => unityLogger.Log(LogType.Log, message);
    public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
    public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
    public static void LogException(Exception exception) => unityLogger.LogException(exception);
}

// kept in one text file (playerprefs.txt) under persistentDataPath; written on every change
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
            char c = s[++i];
            sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
        }
        return sb.ToString();
    }
    static void Write()
    {
        var sb = new StringBuilder();
        foreach (var kv in Data) sb.Append(kv.Value.type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file + ".tmp", sb.ToString(), Encoding.UTF8);
        File.Move(file + ".tmp", file, true);
    }
    static void Set(string key, char type, string value) { Data[key] = (type, value); Write(); }
    static bool Get(string key, char type, out string value)
    {
        value = null;
        if (key == null || !Data.TryGetValue(key, out var v) || v.type != type) return false;
        value = v.value;
        return true;
    }
    public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
    public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
    public static void SetString(string key, string value) => Set(key, 's', value ?? "");
    public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Get(key, 's', out var v) ? v : defaultValue;
    public static bool HasKey(string key) => key != null && Data.ContainsKey(key);
    public static void DeleteKey(string key) { if (key != null && Data.Remove(key)) Write(); }
}
