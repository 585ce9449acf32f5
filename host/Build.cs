using System;
using System.Collections.Generic;
using UnityEngine;

// Helpers that keep the scene builders short: named objects, texts, buttons and prefabs.
public static class Build {
    // Objects by name, for builders that refer to an object built earlier.
    public static Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();
    private static GameObject prefabRoot;

    // An inactive root that holds the prefabs, so they never wake.
    public static GameObject Prefabs {
        get {
            if (prefabRoot == null) {
                prefabRoot = new GameObject("Prefabs");
                prefabRoot.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(prefabRoot);
            }
            return prefabRoot;
        }
    }

    public static void Clear() {
        Named.Clear();
        prefabRoot = null;
    }

    public static GameObject Obj(string name, GameObject parent = null) {
        GameObject go = new GameObject(name);
        if (parent != null) {
            go.transform.parent = parent.transform;
        }
        Named[name] = go;
        return go;
    }

    public static T Add<T>(string name, GameObject parent = null) where T : Component {
        return Obj(name, parent).AddComponent<T>();
    }

    // A prefab: an object under the inactive root.
    public static GameObject Prefab(string name) {
        return Obj(name, Prefabs);
    }

    public static SpriteText Text(string name, GameObject parent, string text = "") {
        SpriteText label = Add<SpriteText>(name, parent);
        label.Text = text;
        return label;
    }

    public static T Button<T>(string name, GameObject parent, MonoBehaviour script, string method) where T : UIButton {
        T button = Add<T>(name, parent);
        button.scriptWithMethodToInvoke = script;
        button.methodToInvoke = method;
        return button;
    }

    public static UIButton Button(string name, GameObject parent, MonoBehaviour script, string method) {
        return Button<UIButton>(name, parent, script, method);
    }
}
