using UnityEngine;

// The two small scenes: Startup (loaded first) and the key cascade demo.
public static class Scenes {
    public static void Startup() {
        Build.Clear();
        GameObject managers = Build.Obj("Managers");
        managers.AddComponent<MakeSingleton>();
        // Before PlayerStateManager, so that on "Ascend" Metrics reports the run before it is reset.
        managers.AddComponent<Metrics>();
        managers.AddComponent<PlayerStateManager>();
        managers.AddComponent<SocialInterface>().m_LoggingEnabled = true;
        Build.Add<GameObjectPoolManagerComponent>("Pools");
        // No readyUI: the game scene loads as soon as the player state is ready.
        Build.Add<Startup>("Startup");
        VersionText version = Build.Text("Version", null).gameObject.AddComponent<VersionText>();
        version.DisplayPrefix = "Version ";
        version.Version = "1.0";
        Build.Add<Test>("SelfTest");
    }

    // Space goes to listeners of priorities 3, 2 and 1; the top one passes it on.
    public static void KeyCascadeDemo() {
        Build.Clear();
        Build.Add<KeyCascade>("KeyCascade").cascadingKeyCode = KeyCode.Space;
        demoKeyCascadeEventManager demo = Build.Add<demoKeyCascadeEventManager>("Demo");
        demo.hotColor = Color.red;
        demo.texture1 = Texture("Texture1", demo.gameObject);
        demo.texture2 = Texture("Texture2", demo.gameObject);
        demo.texture3 = Texture("Texture3", demo.gameObject);
        for (int priority = 1; priority <= 3; priority++) {
            KeyCascadeListener listener = Build.Add<KeyCascadeListener>("Listener" + priority);
            listener.cascadingKeyCode = KeyCode.Space;
            listener.cascadePriority = priority;
            listener.passEventsThrough = priority == 3;
            listener.targetBehavior = demo;
            listener.method = "OnEventPriority" + priority;
        }
    }

    static GUITexture Texture(string name, GameObject parent) {
        GUITexture texture = Build.Add<GUITexture>(name, parent);
        texture.color = new Color(1f, 1f, 1f, 1f);
        return texture;
    }
}
