using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

// Does the Unity player's part: loads the scenes built in code, runs frames and takes typed commands.
public static class GameHost {
    public const float FrameTime = 1f / 30f;

    // Set by quit: the program ends.
    public static bool Done { get; private set; }

    public static void Start(string dataDir, int seed, string scene) {
        Engine.Reset();
        Done = false;
        PlayerStateManager.Current = null;
        Spell.ResetAllBonuses();
        Engine.RegisterLevel("Startup", Scenes.Startup);
        // The game scene: the level that Startup.LoadScene names.
        Engine.RegisterLevel(null, GameScene.Build);
        Engine.RegisterLevel("KeyCascadeDemo", Scenes.KeyCascadeDemo);
        Application.persistentDataPath = Path.GetFullPath(dataDir ?? "save");
        Directory.CreateDirectory(Application.persistentDataPath);
        UnityEngine.Random.seed = seed;
        Engine.LoadLevel(scene ?? "Startup");
        // The player's start-up: the first second of play, in which the game scene loads and the
        // first dragon arrives, so the first command finds the game ready.
        Execute("wait 1");
    }

    // Runs one command line and returns what it prints ("" when nothing).
    public static string Run(string line) {
        try {
            return Execute(line);
        } catch (FormatException) {
            return "bad command: " + line;
        } catch (Exception e) {
            // As the player does, a script's exception is logged and the game goes on.
            Debug.LogError(e.ToString());
            return "";
        }
    }

    static string Execute(string line) {
        string[] words = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) {
            return "";
        }
        string output;
        switch (words[0]) {
        case "wait":
            int frames = (int)Math.Ceiling(float.Parse(Arg(words, 1), CultureInfo.InvariantCulture) / FrameTime - 0.001f);
            for (int i = 0; i < frames; i++) {
                Engine.Step(FrameTime);
            }
            return "";
        case "show":
            return Show();
        case "repeat":
            int times = int.Parse(Arg(words, 1));
            string command = string.Join(" ", words, 2, words.Length - 2);
            List<string> outputs = new List<string>();
            for (int i = 0; i < times && !Done; i++) {
                string text = Run(command);
                if (text != "") {
                    outputs.Add(text);
                }
            }
            return string.Join("\n", outputs);
        case "quit":
            Engine.Quit();
            Done = true;
            return "";
        case "pause":
        case "resume":
            Engine.Pause(words[0] == "pause");
            output = "";
            break;
        case "key":
            KeyCode key;
            string name = Arg(words, 1);
            if (!char.IsDigit(name[0]) && Enum.TryParse(name, true, out key)) {
                Input.PressKey(key);
            } else {
                Input.PressButton(name);
            }
            output = "";
            break;
        case "point":
            float x, y;
            if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
                Input.mousePosition = new Vector3(x, y, 0);
                output = "";
            } else {
                output = OnObject(words, 2, true, PointAt);
            }
            break;
        case "click":
            output = OnObject(words, 2, true, go => { PointAt(go); Press(go); Release(go); });
            break;
        case "press":
            output = OnObject(words, 2, true, go => { PointAt(go); Press(go); });
            break;
        case "release":
            output = OnObject(words, 2, false, go => Release(go));
            break;
        case "send":
            string method = Arg(words, 2);
            output = OnObject(words, 3, false, go => go.SendMessage(method));
            break;
        default:
            return "unknown command: " + words[0];
        }
        if (output == "") {
            Engine.Step(FrameTime);
        }
        return output;
    }

    static string Arg(string[] words, int index) {
        if (index >= words.Length) {
            throw new FormatException("missing argument to " + words[0]);
        }
        return words[index];
    }

    // Runs the action on the object named by words[1], the N-th (words[countAt], default 1) visible
    // one; for a tap, also tappable.
    static string OnObject(string[] words, int countAt, bool tap, Action<GameObject> action) {
        string name = Arg(words, 1);
        int n = countAt < words.Length ? int.Parse(words[countAt]) : 1;
        foreach (GameObject go in Engine.Objects) {
            if (Named(go, name) && Visible(go) && (!tap || Tappable(go)) && --n == 0) {
                action(go);
                return "";
            }
        }
        return "no " + name;
    }

    // A player can't tap an object whose collider the game turned off to hide it.
    static bool Tappable(GameObject go) {
        Collider collider = go.GetComponent<Collider>();
        return collider == null || collider.enabled;
    }

    static bool Named(GameObject go, string name) {
        return go.name == name || go.name == name + "(Clone)";
    }

    // Active in hierarchy and not inside a dismissed panel.
    public static bool Visible(GameObject go) {
        return go != null && UIPanel.InView(go);
    }

    // The pointer over the object, mapped back to the screen through the main camera.
    static void PointAt(GameObject go) {
        if (Camera.main != null) {
            Input.mousePosition = Camera.main.WorldToScreenPoint(go.transform.position);
        }
    }

    static void Press(GameObject go) {
        UIButton button = go.GetComponent<UIButton>();
        if (button != null) {
            Deliver(button, POINTER_INFO.INPUT_EVENT.PRESS);
        }
    }

    static void Release(GameObject go) {
        UIButton button = go.GetComponent<UIButton>();
        if (button != null) {
            Deliver(button, POINTER_INFO.INPUT_EVENT.RELEASE);
        } else {
            go.SendMessage("OnClick");
        }
    }

    static void Deliver(UIButton button, POINTER_INFO.INPUT_EVENT evt) {
        POINTER_INFO ptr = new POINTER_INFO();
        ptr.evt = evt;
        button.OnInput(ref ptr);
    }

    // The screen as text: each visible SpriteText and UIProgressBar, in scene order.
    static string Show() {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject go in Engine.Objects) {
            if (!Visible(go)) {
                continue;
            }
            string name = go.name.Replace("(Clone)", "");
            SpriteText label = go.GetComponent<SpriteText>();
            Renderer renderer = go.GetComponent<Renderer>();
            if (label != null && !string.IsNullOrEmpty(label.Text) && (renderer == null || renderer.enabled)) {
                string text = label.Text.Replace("\r\n", "\n").Replace("\n", " / ");
                screen.Append(name).Append(": ").Append(text).Append('\n');
            }
            UIProgressBar bar = go.GetComponent<UIProgressBar>();
            if (bar != null) {
                screen.Append(name).Append(": ").Append(bar.Value.ToString("0.##", CultureInfo.InvariantCulture)).Append('\n');
            }
        }
        return screen.ToString().TrimEnd('\n');
    }
}
