using System;
using System.IO;
using System.Linq;

// Drives the game in-process through the host, as `dotnet run --project host` does, and keeps the log.
public static class Game {
    public static string Dir;
    public static StringWriter Log;

    // Starts the host on SCENE with a fresh save folder (or the given one).
    public static void Start(string scene = "Startup", string dir = null) {
        Dir = dir ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Log = new StringWriter();
        Console.SetOut(Log);
        GameHost.Start(Dir, 0, scene);
    }

    // Runs the command lines and returns what they printed.
    public static string Run(params string[] lines) {
        return string.Join("\n", lines.Select(GameHost.Run).Where(s => s != ""));
    }

    public static string Show() {
        return GameHost.Run("show");
    }

    // The text that `show` prints for NAME (the first one), or null when it shows none.
    public static string Text(string name) {
        string line = Show().Split('\n').FirstOrDefault(l => l.StartsWith(name + ": "));
        return line == null ? null : line.Substring(name.Length + 2);
    }

    public static PlayerState Player {
        get { return PlayerStateManager.Current; }
    }

    public static string SavePath {
        get { return Path.Combine(Dir, PlayerStateManager.Instance.m_SaveFileName); }
    }
}
