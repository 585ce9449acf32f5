// Stand-in for the Unity engine's API: objects, game objects, components, behaviours and transforms.
// Plain: nothing is drawn or simulated; the object and component behaviour the scripts rely on is real.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class Object {
    internal bool destroyed;
    private string objectName = "";

    public virtual string name { get { return objectName; } set { objectName = value; } }

    internal virtual Object Copy() { return (Object)MemberwiseClone(); }

    // A destroyed object compares equal to null; Equals and GetHashCode stay those of the reference.
    private static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
    public static bool operator ==(Object a, Object b) {
        bool aNull = IsNull(a), bNull = IsNull(b);
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public static implicit operator bool(Object o) { return !IsNull(o); }
    public override bool Equals(object other) { return base.Equals(other); }
    public override int GetHashCode() { return base.GetHashCode(); }
    public override string ToString() { return name + " (" + GetType().FullName + ")"; }

    public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        return Engine.Clone(original, position, rotation);
    }

    public static void Destroy(Object obj) { Destroy(obj, 0f); }
    public static void Destroy(Object obj, float t) { Engine.DestroyLater(obj, t); }
    public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
    public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

    // The components (or game objects) of that type on objects active in hierarchy.
    public static Object[] FindObjectsOfType(Type type) {
        List<Object> found = new List<Object>();
        foreach (GameObject go in Engine.Objects) {
            if (!go.activeInHierarchy) {
                continue;
            }
            if (type.IsInstanceOfType(go)) {
                found.Add(go);
            }
            foreach (Component c in go.components) {
                if (!c.destroyed && type.IsInstanceOfType(c)) {
                    found.Add(c);
                }
            }
        }
        return found.ToArray();
    }

    // Marks the object (of a root) to survive level loads.
    public static void DontDestroyOnLoad(Object target) {
        GameObject go = target as GameObject;
        if ((object)go == null && target is Component) {
            go = ((Component)target).gameObject;
        }
        if ((object)go != null) {
            go.keepOnLoad = true;
        }
    }
}

public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool activeFlag = true;
    internal bool keepOnLoad;
    private readonly Transform tr;

    /// <summary>
    /// Any string is accepted here, unlike Unity, which throws when a tag is assigned that is not
    /// defined in the project's tag list.
    /// </summary>
    public string tag = "Untagged";

    public GameObject(string name) {
        this.name = name;
        tr = new Transform();
        tr.owner = this;
        components.Add(tr);
        Engine.Register(this);
    }

    public Transform transform { get { return tr; } }
    public GameObject gameObject { get { return this; } }
    public bool activeSelf { get { return activeFlag; } }
    public bool activeInHierarchy {
        get {
            for (Transform t = tr; (object)t != null; t = t.parentTransform) {
                if (!t.owner.activeFlag) {
                    return false;
                }
            }
            return true;
        }
    }

    public void SetActive(bool value) {
        if (activeFlag != value) {
            activeFlag = value;
            Engine.SyncTree(this);
        }
    }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
    public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

    public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
    public Component GetComponent(Type type) {
        foreach (Component c in components) {
            if (!c.destroyed && type.IsInstanceOfType(c)) {
                return c;
            }
        }
        return null;
    }
    public T[] GetComponents<T>() { return Collect<T>(false, false).ToArray(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive).ToArray(); }

    // This object's components of type T, then (depth first) its children's; inactive ones only when asked.
    private List<T> Collect<T>(bool children, bool includeInactive) {
        List<T> found = new List<T>();
        CollectInto(found, children, includeInactive);
        return found;
    }
    private void CollectInto<T>(List<T> found, bool children, bool includeInactive) {
        if (children && !includeInactive && !activeInHierarchy) {
            return;
        }
        foreach (Component c in components) {
            if (!c.destroyed && c is T) {
                found.Add((T)(object)c);
            }
        }
        if (children) {
            foreach (Transform child in tr.children) {
                child.owner.CollectInto(found, true, includeInactive);
            }
        }
    }

    public void SendMessage(string methodName) { Engine.Send(this, methodName, SendMessageOptions.RequireReceiver, false); }
    public void BroadcastMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, options, true); }

    public Renderer renderer { get { return GetComponent<Renderer>(); } }
}

public class Component : Object {
    internal GameObject owner;

    public GameObject gameObject { get { return owner; } }
    public Transform transform { get { return (object)owner == null ? null : owner.transform; } }
    public override string name {
        get { return (object)owner == null ? base.name : owner.name; }
        set { if ((object)owner == null) base.name = value; else owner.name = value; }
    }

    public T GetComponent<T>() { return owner.GetComponent<T>(); }
    public Component GetComponent(Type type) { return owner.GetComponent(type); }
    public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

    public void SendMessage(string methodName) { owner.SendMessage(methodName); }

    public Animation animation { get { return GetComponent<Animation>(); } }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Collider collider { get { return GetComponent<Collider>(); } }
    public AudioSource audio { get { return GetComponent<AudioSource>(); } }
}

public class Behaviour : Component {
    internal bool enabledFlag = true;
    internal bool live;   // OnEnable has run and OnDisable has not since

    public bool enabled {
        get { return enabledFlag; }
        set {
            if (enabledFlag != value) {
                enabledFlag = value;
                if ((object)owner != null) {
                    Engine.Sync(this);
                }
            }
        }
    }

    // Called when a built-in behaviour becomes enabled and active in hierarchy.
    internal virtual void OnLive() {}
}

public class MonoBehaviour : Behaviour {
    internal bool awoken, started;
    internal readonly List<Coroutine> routines = new List<Coroutine>();

    public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
    public void InvokeRepeating(string methodName, float time, float repeatRate) {
        Engine.AddInvoke(this, methodName, time, repeatRate);
    }
    public void CancelInvoke() { Engine.CancelInvoke(this, null); }
    public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

    public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
    public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
    public Coroutine StartCoroutine(string methodName, object value) {
        IEnumerator routine = Engine.CallNamed(this, methodName, value) as IEnumerator;
        return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
    }
    public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
    public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

}

public class Transform : Component {
    internal Transform parentTransform;
    internal readonly List<Transform> children = new List<Transform>();
    private Vector3 localPos;
    private Quaternion localRot = Quaternion.identity;
    private Vector3 localScl = Vector3.one;

    internal Transform() {}

    // Plain: positions add up along the parent chain; a parent's scale does not move its children.
    public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
    /// <summary>
    /// The parent's rotation is not applied either: world position is the parent's position plus
    /// the local one, unlike Unity, where the local position is rotated and scaled by the parent
    /// before being added.
    /// </summary>
    public Vector3 position {
        get { return (object)parentTransform == null ? localPos : parentTransform.position + localPos; }
        set { localPos = (object)parentTransform == null ? value : value - parentTransform.position; }
    }
    public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
    public Quaternion rotation {
        get { return (object)parentTransform == null ? localRot : parentTransform.rotation * localRot; }
        set { localRot = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
    }
    public Vector3 localScale { get { return localScl; } set { localScl = value; } }
    public Vector3 lossyScale {
        get { return (object)parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
    }
    public Vector3 up { get { return rotation * Vector3.up; } }

    // Setting the parent keeps the world position and rotation.
    public Transform parent {
        get { return parentTransform; }
        set {
            if ((object)value == (object)parentTransform) {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            if ((object)parentTransform != null) {
                parentTransform.children.Remove(this);
            }
            parentTransform = value;
            if ((object)value != null) {
                value.children.Add(this);
            }
            position = pos;
            rotation = rot;
            Engine.SyncTree(owner);
        }
    }

    public Transform root {
        get {
            Transform t = this;
            while ((object)t.parentTransform != null) {
                t = t.parentTransform;
            }
            return t;
        }
    }

    public int childCount { get { return children.Count; } }
    public Transform GetChild(int index) { return children[index]; }}
}
