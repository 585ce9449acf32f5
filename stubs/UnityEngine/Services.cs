// Stand-in for the Unity engine's API: time, logging, screen, application, input, resources,
// device and quality settings, and the social sign-in service. Plain: nothing is drawn, no device
// is read and no service is reached; the host sets the input.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public static class Time {
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    /// <summary>
    /// Returns the host-set game time, unlike Unity, where this property counts real seconds since
    /// startup whatever the time scale or pauses.
    /// </summary>
    public static float realtimeSinceStartup { get { return time; } }
}

public static class Debug {
    public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
    /// <summary>
    /// Warnings and errors print exactly like Log here, with no severity mark, unlike Unity's
    /// console.
    /// </summary>
    public static void LogWarning(object message) { Log(message); }
    public static void LogError(object message) { Log(message); }
}

public static class Screen {
    /// <summary>
    /// The screen size and dpi are fixed here, and setting fullScreen is ignored; Unity reports the
    /// actual display.
    /// </summary>
    public static int width { get { return 480; } }
    public static int height { get { return 800; } }
    public static float dpi { get { return 160; } }
    public static bool fullScreen { get { return true; } set {} }
}

public static class SystemInfo {
    public static int processorCount { get { return Environment.ProcessorCount; } }
}

public static class QualitySettings {
    public static int vSyncCount { get; set; }
}

public static class Application {
    public static bool isEditor { get { return false; } }
    public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    public static int targetFrameRate { get; set; }
    public static string persistentDataPath { get; set; }

    // The load happens at the end of the frame.
    public static void LoadLevel(string name) { Engine.QueueLevel(name); }
}

public struct Touch {
    public Vector2 position;
}

public static class Input {
    private static readonly HashSet<string> queued = new HashSet<string>();
    private static HashSet<string> down = new HashSet<string>();

    public static Vector3 mousePosition { get; set; }
    public static bool multiTouchEnabled { get; set; }
    /// <summary>
    /// No touches are ever reported in this stub, unlike Unity on a touch device.
    /// </summary>
    public static int touchCount { get { return 0; } }
    public static Touch[] touches { get { return new Touch[0]; } }

    public static bool GetKeyDown(KeyCode key) { return down.Contains("key:" + key); }
    public static bool GetButtonDown(string buttonName) { return down.Contains("button:" + buttonName); }

    // Down during the next Step only.
    public static void PressKey(KeyCode key) { queued.Add("key:" + key); }
    public static void PressButton(string buttonName) { queued.Add("button:" + buttonName); }

    internal static void BeginFrame() {
        down = new HashSet<string>(queued);
        queued.Clear();
    }
    internal static void EndFrame() { down.Clear(); }
    internal static void Clear() {
        queued.Clear();
        down.Clear();
        mousePosition = Vector3.zero;
        multiTouchEnabled = false;
    }
}

// Holds the objects that the host registered under a path.
public static class Resources {
    private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

    public static void Register(string path, Object obj) { registered[path] = obj; }
    public static Object Load(string path) {
        Object obj;
        return registered.TryGetValue(path, out obj) ? obj : null;
    }
    public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    internal static void Clear() { registered.Clear(); }
}

public interface ILocalUser {
    void Authenticate(Action<bool> callback);
}

// The sign-in service is not reached: every call answers success and is logged.
public static class Social {
    private sealed class LocalUser : ILocalUser {
        public void Authenticate(Action<bool> callback) { callback(true); }
    }

    private static readonly ILocalUser user = new LocalUser();

    public static ILocalUser localUser { get { return user; } }

    public static void ReportScore(long score, string board, Action<bool> callback) {
        Debug.Log("Social: score " + score + " to " + board);
        callback(true);
    }

    public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
        Debug.Log("Social: progress " + progress + " on " + achievementID);
        callback(true);
    }

    public static void ShowLeaderboardUI() { Debug.Log("Social: leaderboard shown"); }
}
}
