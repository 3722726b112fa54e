// Stand-in for UnityEngine (Unity 3.x/4.x API), run headless by the host; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Time
{
    internal static double now;
    public static float deltaTime { get; internal set; }
    public static float smoothDeltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float time => (float)now;
    public static float realtimeSinceStartup { get; internal set; }
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; internal set; }
}

public enum TouchPhase { Began, Moved }

public struct Touch
{
    public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.deltaPosition = deltaPosition; this.phase = phase; }
    public int fingerId { get; }
    public Vector2 position { get; }
    public Vector2 deltaPosition { get; }
    public TouchPhase phase { get; }
}

public enum KeyCode
{
    Escape = 27
}

public static class Input
{
    internal static readonly HashSet<KeyCode> keys = new(), nextKeys = new();
    internal static readonly Dictionary<string, float> axes = new();
    internal static Touch[] currentTouches = new Touch[0], nextTouches = new Touch[0];
    public static bool GetKeyDown(KeyCode k) => keys.Contains(k);
    public static float GetAxis(string axis) => axes.TryGetValue(axis, out float v) ? v : 0f;
    public static Touch[] touches => (Touch[])currentTouches.Clone();
    public static int touchCount => currentTouches.Length;
}

public static class PlayerPrefs
{
    internal static readonly Dictionary<string, object> d = new();
    static T Get<T>(string k, T def) => d.TryGetValue(k, out object v) && v is T t ? t : def;
    public static int GetInt(string k, int def = 0) => Get(k, def);
    public static string GetString(string k, string def = "") => Get(k, def);
    public static void SetInt(string k, int v) => d[k] = v;
    public static void SetString(string k, string v) => d[k] = v;
    public static void DeleteKey(string k) => d.Remove(k);
}

public enum RuntimePlatform
{
    OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor,
    IPhonePlayer, Android, LinuxPlayer
}

public static class Application
{
    public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
    public static int targetFrameRate { get; set; } = -1;
    public static string loadedLevelName { get; internal set; } = "";
    /// <summary>
    /// Only logs the URL in this stub; Unity opens it.
    /// </summary>
    public static void OpenURL(string url) => StandIn.Log.Add("OpenURL: " + url);
    public static void ExternalCall(string function, params object[] args)
    {
        args = args ?? new object[0];
        StandIn.Log.Add("ExternalCall: " + function + "(" + string.Join(", ", args) + ")");
        StandIn.RaiseExternalCall(function, args);
    }
    /// <summary>
    /// Only logged in this stub; Unity's web player runs the script in the page.
    /// </summary>
    public static void ExternalEval(string script) => StandIn.Log.Add("ExternalEval: " + script);
    /// <summary>
    /// Only logs in this stub; Unity closes the running player.
    /// </summary>
    public static void Quit() => StandIn.Log.Add("Quit");
    // Deferred to the end of the frame inside StandIn.Step, immediate outside.
    public static void LoadLevel(string name) => StandIn.LoadLevel(name);
}

public static class Screen
{
    public static int width { get; internal set; } = 1024;
    public static int height { get; internal set; } = 768;
}

public static class QualitySettings { public static int vSyncCount { get; set; } }

public static class RenderSettings
{
    public static float fogStartDistance { get; set; }
    public static float fogEndDistance { get; set; } = 300f;
}

public static class Debug
{
    static void Out(string s) { StandIn.Log.Add(s); Console.WriteLine(s); }
    public static void LogWarning(object m) { Out("Warning: " + m); }
    public static void LogError(object m) { Out("Error: " + m); }
}

public static class Resources
{
    // TextAsset read from <AppContext.BaseDirectory>/Resources/<path>.txt, or null.
    public static Object Load(string path)
    {
        string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
        // Only .txt files come back, as TextAsset, in this stub; Unity's Load finds assets of any
        // type in Resources folders.
        return File.Exists(f) ? new TextAsset(File.ReadAllText(f)) : null;
    }
    /// <summary>
    /// Does nothing in this stub; Unity frees assets no longer referenced.
    /// </summary>
    public static void UnloadUnusedAssets() { }
}
