// Stand-in for the Unity engine's player: the frame loop, object lifecycle, cloning, messages,
// invokes, coroutines and level loading. Plain: nothing is drawn or simulated. Engine is this
// stand-in's own entry point for the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public sealed class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine {
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal string methodName;
    internal bool done;
    internal int frame;          // the frame of the last yield: resumes in a later one
    internal double until = -1;  // WaitForSeconds: the game time to wait for
    internal Coroutine inner;    // a nested coroutine to wait for
}

public static class Engine {
    private const double Slack = 1e-4;

    private sealed class Pending {
        public MonoBehaviour target;
        public string method;
        public double time;
        public float repeat;
        public Object victim;
    }

    private static List<GameObject> objects = new List<GameObject>();
    private static Dictionary<string, Action> levels = new Dictionary<string, Action>();
    private static List<Pending> invokes = new List<Pending>();
    private static List<Pending> destroys = new List<Pending>();
    private static List<Coroutine> coroutines = new List<Coroutine>();
    private static string queuedLevel;
    private static int suspended;
    internal static double clock;
    internal static int frame;

    private static bool buildingScene;

    // Every live GameObject in creation order, inactive ones included.
    public static IEnumerable<GameObject> Objects {
        get {
            foreach (GameObject go in objects.ToArray()) {
                if (!go.destroyed) {
                    yield return go;
                }
            }
        }
    }

    internal static void Register(GameObject go) { objects.Add(go); }

    // ---- Levels and the frame loop ----

    // A builder registered without a name builds every level that has no builder of its own.
    public static void RegisterLevel(string name, Action builder) { levels[name ?? ""] = builder; }

    internal static void QueueLevel(string name) { queuedLevel = name; }

    // Destroys every object that is not kept, builds the level, then wakes the new objects in creation order.
    public static void LoadLevel(string name) {
        Action builder;
        if (!levels.TryGetValue(name, out builder) && !levels.TryGetValue("", out builder)) {
            Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
            return;
        }
        foreach (GameObject go in objects.ToArray()) {
            if (!go.destroyed && (object)go.transform.parentTransform == null && !go.keepOnLoad) {
                DestroyGameObject(go);
            }
        }
        buildingScene = true;
        try {
            builder();
        } finally {
            buildingScene = false;
        }
        for (int i = 0; i < objects.Count; i++) {
            WakeObject(objects[i]);
        }
    }

    public static void Step(float deltaTime) {
        frame++;
        // The step is used as given: no time scale or maximum step is applied, as Unity's
        // Time.timeScale and Time.maximumDeltaTime would do.
        clock += deltaTime;
        Time.deltaTime = deltaTime;
        Time.time = (float)clock;
        Input.BeginFrame();

        // Start, again for behaviours that a Start made eligible.
        bool startedAny = true;
        while (startedAny) {
            startedAny = false;
            ForEachBehaviour(b => {
                if (b.live && !b.started) {
                    b.started = true;
                    startedAny = true;
                    IEnumerator routine = Call(b, "Start", null) as IEnumerator;
                    if (routine != null) {
                        StartCoroutine(b, routine, null);
                    }
                }
            });
        }
        // Only Start, Update and LateUpdate run in a frame; FixedUpdate and OnGUI, which the Unity
        // player also calls, are never called here.
        ForEachBehaviour(b => { if (b.live && b.started) Call(b, "Update", null); });
        RunInvokes();
        RunCoroutines();
        ForEachBehaviour(b => { if (b.live && b.started) Call(b, "LateUpdate", null); });

        foreach (Pending p in destroys.ToArray()) {
            if (p.time <= clock + Slack) {
                destroys.Remove(p);
                DestroyNow(p.victim);
            }
        }
        if (queuedLevel != null) {
            string level = queuedLevel;
            queuedLevel = null;
            LoadLevel(level);
        }
        Input.EndFrame();
        objects.RemoveAll(go => go.destroyed);
    }

    public static void Pause(bool paused) {
        ForEachBehaviour(b => { if (b.awoken) Call(b, "OnApplicationPause", paused); });
    }

    public static void Quit() {
        // Only OnApplicationQuit is sent; objects are not torn down, whereas the Unity player then
        // destroys them, calling OnDisable and OnDestroy.
        ForEachBehaviour(b => { if (b.awoken) Call(b, "OnApplicationQuit", null); });
    }

    // Destroys everything at once and clears the engine's static state.
    public static void Reset() {
        foreach (GameObject go in objects.ToArray()) {
            if ((object)go.transform.parentTransform == null) {
                DestroyGameObject(go);
            }
        }
        objects.Clear();
        levels.Clear();
        invokes.Clear();
        destroys.Clear();
        coroutines.Clear();
        queuedLevel = null;
        suspended = 0;
        clock = 0;
        frame = 0;
        buildingScene = false;
        Time.time = 0;
        Time.deltaTime = 0;
        Input.Clear();
        Resources.Clear();
        Camera.cameras.Clear();
        Application.targetFrameRate = -1;
        AudioListener.volume = 1;
    }

    private static void ForEachBehaviour(Action<MonoBehaviour> action) {
        int count = objects.Count;
        for (int i = 0; i < count; i++) {
            GameObject go = objects[i];
            if (go.destroyed || go.components.Count < 2) {
                continue;
            }
            foreach (Component c in go.components.ToArray()) {
                MonoBehaviour b = c as MonoBehaviour;
                if ((object)b != null && !b.destroyed) {
                    action(b);
                }
            }
        }
    }

    // ---- Lifecycle ----

    private static bool CanWake { get { return !buildingScene && suspended == 0; } }

    // Brings a behaviour's calls up to date with its state: Awake once it is first active in
    // hierarchy, then OnEnable or OnDisable as it goes live or stops being live.
    internal static void Sync(Behaviour b) {
        if (b.destroyed || b.owner.destroyed) {
            return;
        }
        MonoBehaviour mb = b as MonoBehaviour;
        bool active = b.owner.activeInHierarchy;
        if ((object)mb != null && active && !mb.awoken && CanWake) {
            mb.awoken = true;
            Call(mb, "Awake", null);
            active = b.owner.activeInHierarchy;
        }
        bool live = active && b.enabledFlag && !b.destroyed && ((object)mb == null ? CanWake || b.live : mb.awoken);
        if (live && !b.live) {
            b.live = true;
            if ((object)mb != null) Call(mb, "OnEnable", null); else b.OnLive();
        } else if (!live && b.live) {
            b.live = false;
            if ((object)mb != null) Call(mb, "OnDisable", null);
        }
        if (!active && (object)mb != null && mb.routines.Count > 0) {
            StopCoroutines(mb, null);
        }
    }

    private static void WakeObject(GameObject go) {
        if (go.destroyed) {
            return;
        }
        foreach (Component c in go.components.ToArray()) {
            if (c is Behaviour) {
                Sync((Behaviour)c);
            }
        }
    }

    internal static void SyncTree(GameObject go) {
        if (suspended > 0) {
            return;
        }
        WakeObject(go);
        foreach (Transform child in go.transform.children.ToArray()) {
            SyncTree(child.owner);
        }
    }

    internal static Component AddComponent(GameObject go, Type type) {
        foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
            // Only the first type of each RequireComponent is added, while Unity's attribute can
            // name up to three and adds each of them.
            if (!req.m_Type0.IsAbstract && go.GetComponent(req.m_Type0) == null) {
                AddComponent(go, req.m_Type0);
            }
        }
        Component c = CreateComponent(go, type);
        if (c is Behaviour && suspended == 0) {
            Sync((Behaviour)c);
        }
        return c;
    }

    // A new component with the serializer's defaults: null arrays become empty, null strings "".
    private static Component CreateComponent(GameObject go, Type type) {
        Component c = (Component)Activator.CreateInstance(type, true);
        c.owner = go;
        foreach (FieldInfo f in SerializedFields(type)) {
            if (f.GetValue(c) != null) {
                continue;
            }
            if (f.FieldType == typeof(string)) {
                f.SetValue(c, "");
            } else if (f.FieldType.IsArray) {
                f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            }
        }
        go.components.Add(c);
        return c;
    }

    // ---- Destroying ----

    internal static void DestroyLater(Object obj, float delay) {
        if ((object)obj != null) {
            destroys.Add(new Pending { victim = obj, time = clock + delay });
        }
    }

    internal static void DestroyNow(Object obj) {
        if ((object)obj == null || obj.destroyed) {
            return;
        }
        if (obj is GameObject) {
            DestroyGameObject((GameObject)obj);
        } else if (obj is Transform) {
            Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
        } else if (obj is Component) {
            Component c = (Component)obj;
            TearDown(c);
            c.owner.components.Remove(c);
        } else {
            obj.destroyed = true;
        }
    }

    private static void DestroyGameObject(GameObject go) {
        TearDown(go);
        Transform parent = go.transform.parentTransform;
        if ((object)parent != null) {
            parent.children.Remove(go.transform);
        }
    }

    // OnDisable (when live) and OnDestroy (when awoken) on every component, children too.
    private static void TearDown(GameObject go) {
        if (go.destroyed) {
            return;
        }
        foreach (Component c in go.components.ToArray()) {
            TearDown(c);
        }
        foreach (Transform child in go.transform.children.ToArray()) {
            TearDown(child.owner);
        }
        go.destroyed = true;
    }

    private static void TearDown(Component c) {
        if (c.destroyed) {
            return;
        }
        MonoBehaviour mb = c as MonoBehaviour;
        if ((object)mb != null) {
            if (mb.live) {
                mb.live = false;
                Call(mb, "OnDisable", null);
            }
            if (mb.awoken) {
                Call(mb, "OnDestroy", null);
            }
            StopCoroutines(mb, null);
        }
        c.destroyed = true;
    }

    // ---- Cloning ----

    internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
        if ((object)original == null || original.destroyed) {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        GameObject source = original as GameObject;
        if ((object)source == null && original is Component) {
            source = ((Component)original).gameObject;
        }
        if ((object)source == null) {
            Object copy = original.Copy();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject clone;
        suspended++;
        try {
            clone = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map) {
                if (pair.Key is Component && !(pair.Key is Transform)) {
                    foreach (FieldInfo f in SerializedFields(pair.Key.GetType())) {
                        f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map, 0));
                    }
                }
            }
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = position ?? source.transform.position;
            clone.transform.localRotation = rotation ?? source.transform.rotation;
        } finally {
            suspended--;
        }
        SyncTree(clone);
        return map[original];
    }

    private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
        GameObject go = new GameObject(source.name);
        go.activeFlag = source.activeFlag;
        go.tag = source.tag;
        go.transform.localPosition = source.transform.localPosition;
        go.transform.localRotation = source.transform.localRotation;
        go.transform.localScale = source.transform.localScale;
        map[source] = go;
        map[source.transform] = go.transform;
        foreach (Component c in source.components) {
            if (!c.destroyed && !(c is Transform)) {
                Component copy = CreateComponent(go, c.GetType());
                if (c is Behaviour) {
                    ((Behaviour)copy).enabledFlag = ((Behaviour)c).enabledFlag;
                }
                map[c] = copy;
            }
        }
        foreach (Transform child in source.transform.children) {
            GameObject childCopy = CopyTree(child.owner, map);
            childCopy.transform.parentTransform = go.transform;
            go.transform.children.Add(childCopy.transform);
        }
        return go;
    }

    // References inside the cloned hierarchy point at their clones; arrays, lists and
    // serializable classes are copied; other references stay.
    private static object CopyValue(object value, Dictionary<Object, Object> map, int depth) {
        if (value == null || value is string || value.GetType().IsValueType) {
            return value;
        }
        Object obj = value as Object;
        if ((object)obj != null) {
            Object mapped;
            return map.TryGetValue(obj, out mapped) ? mapped : obj;
        }
        Array array = value as Array;
        if (array != null) {
            Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) {
                copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
            }
            return copy;
        }
        IList list = value as IList;
        if (list != null) {
            IList copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list) {
                copy.Add(CopyValue(item, map, depth));
            }
            return copy;
        }
        if (depth > 7) {
            return null;
        }
        Type type = value.GetType();
        object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(type, true)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        foreach (FieldInfo f in SerializedFields(type)) {
            f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
        }
        return result;
    }

    private static Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

    // The fields that the serializer keeps: public or [SerializeField], not static, readonly or
    // [NonSerialized], of a type it can store. The stand-in's own base classes hold none.
    private static FieldInfo[] SerializedFields(Type type) {
        FieldInfo[] fields;
        if (fieldCache.TryGetValue(type, out fields)) {
            return fields;
        }
        List<FieldInfo> found = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Storable(f.FieldType)) {
                    found.Add(f);
                }
            }
        }
        fields = found.ToArray();
        fieldCache[type] = fields;
        return fields;
    }

    private static bool Storable(Type t) {
        if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) {
            return true;
        }
        if (t.IsArray) {
            return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Storable(t.GetElementType());
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
            return Storable(t.GetGenericArguments()[0]);
        }
        return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
    }

    // ---- Calling methods by name ----

    private static Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

    // The methods of that name (public or not, on the type or a base) taking no parameter and one.
    private static MethodInfo[] FindMethods(Type type, string name) {
        Dictionary<string, MethodInfo[]> byName;
        if (!methodCache.TryGetValue(type, out byName)) {
            byName = new Dictionary<string, MethodInfo[]>();
            methodCache[type] = byName;
        }
        MethodInfo[] found;
        if (!byName.TryGetValue(name, out found)) {
            found = new MethodInfo[2];
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && count < 2 && found[count] == null && !m.IsGenericMethodDefinition) {
                        found[count] = m;
                    }
                }
            }
            byName[name] = found;
        }
        return found;
    }

    private static bool HasMethod(MonoBehaviour b, string name) {
        MethodInfo[] found = FindMethods(b.GetType(), name);
        return found[0] != null || found[1] != null;
    }

    // Calls the named method: with the value when it takes one parameter (null when none is given).
    // An exception is logged, as the player does, and the frame goes on.
    private static object Call(MonoBehaviour b, string name, object value) {
        MethodInfo[] found = FindMethods(b.GetType(), name);
        MethodInfo m = value != null ? found[1] ?? found[0] : found[0] ?? found[1];
        if (m == null) {
            return null;
        }
        try {
            return m.Invoke(b, m == found[0] ? null : new object[] { value });
        } catch (TargetInvocationException e) {
            Debug.LogError(e.InnerException.ToString());
            return null;
        }
    }

    // A method called by name for its result (a coroutine's routine), logged when missing.
    internal static object CallNamed(MonoBehaviour b, string name, object value) {
        if (!HasMethod(b, name)) {
            Debug.LogError("Coroutine '" + name + "' couldn't be started!");
            return null;
        }
        return Call(b, name, value);
    }

    internal static void Send(GameObject go, string name, SendMessageOptions options, bool children) {
        if (!SendTo(go, name, children) && options == SendMessageOptions.RequireReceiver) {
            Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }

    private static bool SendTo(GameObject go, string name, bool children) {
        bool received = false;
        if (go.destroyed || !go.activeInHierarchy) {
            return false;
        }
        foreach (Component c in go.components.ToArray()) {
            MonoBehaviour b = c as MonoBehaviour;
            if ((object)b != null && !b.destroyed && HasMethod(b, name)) {
                received = true;
                IEnumerator routine = Call(b, name, null) as IEnumerator;
                if (routine != null) {
                    StartCoroutine(b, routine, null);
                }
            }
        }
        if (children) {
            foreach (Transform child in go.transform.children.ToArray()) {
                received |= SendTo(child.owner, name, true);
            }
        }
        return received;
    }

    // ---- Invokes ----

    internal static void AddInvoke(MonoBehaviour b, string name, float delay, float repeat) {
        invokes.Add(new Pending { target = b, method = name, time = clock + delay, repeat = repeat });
    }

    internal static void CancelInvoke(MonoBehaviour b, string name) {
        invokes.RemoveAll(p => (object)p.target == b && (name == null || p.method == name));
    }

    // Due invokes in time order; they go on while the behaviour exists.
    private static void RunInvokes() {
        List<Pending> due = invokes.FindAll(p => p.time <= clock + Slack);
        due.Sort((a, b) => a.time.CompareTo(b.time));
        foreach (Pending p in due) {
            if (!invokes.Contains(p)) {
                continue;
            }
            if (p.target.destroyed) {
                invokes.Remove(p);
                continue;
            }
            if (p.repeat >= 0) {
                p.time += Math.Max(p.repeat, 1e-3);
            } else {
                invokes.Remove(p);
            }
            if (HasMethod(p.target, p.method)) {
                Call(p.target, p.method, null);
            } else {
                Debug.LogError("Trying to Invoke method: " + p.target.GetType().Name + "." + p.method + " couldn't be called.");
            }
        }
    }

    // ---- Coroutines ----

    internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name) {
        Coroutine co = new Coroutine { owner = b, routine = routine, methodName = name };
        if (b.destroyed || !b.owner.activeInHierarchy) {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
            co.done = true;
            return co;
        }
        b.routines.Add(co);
        coroutines.Add(co);
        Advance(co);
        return co;
    }

    internal static void StopCoroutines(MonoBehaviour b, string name) {
        foreach (Coroutine co in b.routines.ToArray()) {
            if (name == null || co.methodName == name) {
                co.done = true;
                b.routines.Remove(co);
            }
        }
    }

    // Runs the routine to its next yield and records what it waits for.
    private static void Advance(Coroutine co) {
        bool more;
        try {
            more = co.routine.MoveNext();
        } catch (Exception e) {
            Debug.LogError(e.ToString());
            more = false;
        }
        if (co.done) {
            return;
        }
        if (!more) {
            co.done = true;
            co.owner.routines.Remove(co);
            foreach (Coroutine waiting in coroutines.ToArray()) {
                if (waiting.inner == co && !waiting.done && waiting.frame < frame) {
                    waiting.inner = null;
                    Advance(waiting);
                }
            }
            return;
        }
        object current = co.routine.Current;
        co.frame = frame;
        co.until = -1;
        co.inner = null;
        // Any other yielded value, null included, waits one frame, so an end-of-frame wait resumes
        // in the next frame's pass rather than at the end of this frame as in Unity.
        if (current is WaitForSeconds) {
            co.until = clock + ((WaitForSeconds)current).seconds;
        } else if (current is Coroutine) {
            co.inner = (Coroutine)current;
        } else if (current is IEnumerator) {
            co.inner = StartCoroutine(co.owner, (IEnumerator)current, null);
        }
    }

    private static void RunCoroutines() {
        foreach (Coroutine co in coroutines.ToArray()) {
            if (!co.done && co.frame < frame && (co.inner == null || co.inner.done) && co.until <= clock + Slack) {
                Advance(co);
            }
        }
        coroutines.RemoveAll(co => co.done);
    }
}
}
