// Stand-in for the Unity engine's API: cameras, colliders and rays, renderers, materials,
// particles, animation, audio, attributes and enums. Plain: nothing is drawn, played or simulated;
// these hold what they are told, cameras map orthographically and box colliders answer raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum KeyCode { Escape = 27, Space = 32 }
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
public enum PlayMode { StopSameLayer, StopAll }
public enum RuntimePlatform {
    OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute {}

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute {}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute {
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
}

public class Camera : Behaviour {
    internal static readonly List<Camera> cameras = new List<Camera>();

    public bool orthographic = true;
    public float orthographicSize = 5;

    public Camera() { cameras.Add(this); }

    // The first enabled camera, active in hierarchy, tagged MainCamera.
    public static Camera main {
        get {
            cameras.RemoveAll(c => c.destroyed);
            return cameras.Find(c => (object)c.owner != null && c.enabled && c.owner.activeInHierarchy && c.owner.tag == "MainCamera");
        }
    }

    // Orthographic: orthographicSize world units from the centre to the top of the screen.
    private float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

    /// <summary>
    /// Only an orthographic mapping is done, and the camera's rotation is ignored; Unity also
    /// handles perspective cameras and rotated cameras, where z is taken as the distance in front
    /// of the camera.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 position) {
        Vector3 eye = transform.position;
        return new Vector3(eye.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
            eye.y + (position.y - Screen.height / 2f) * UnitsPerPixel, eye.z + position.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 position) {
        Vector3 eye = transform.position;
        return new Vector3((position.x - eye.x) / UnitsPerPixel + Screen.width / 2f,
            (position.y - eye.y) / UnitsPerPixel + Screen.height / 2f, position.z - eye.z);
    }

    // The ray starts at the camera's plane and points along +z.
    public Ray ScreenPointToRay(Vector3 position) {
        return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
    }
}

public struct Ray {
    private Vector3 rayOrigin, rayDirection;

    public Ray(Vector3 origin, Vector3 direction) { rayOrigin = origin; rayDirection = direction.normalized; }

    public Vector3 origin { get { return rayOrigin; } }
    public Vector3 direction { get { return rayDirection; } }
}

public struct RaycastHit {}

public abstract class Collider : Component {
    public bool enabled = true;

    public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
        // hitInfo is always left empty and the distance is ignored, unlike Unity, which fills in
        // the hit's point, normal and distance and reports no hit beyond the given distance.
        hitInfo = default(RaycastHit);
        return enabled && gameObject.activeInHierarchy && Hit(ray);
    }

    internal abstract bool Hit(Ray ray);
}

public class BoxCollider : Collider {
    public Vector3 size = Vector3.one;

    // Rays run along +z: a hit when the ray passes inside the box's x/y extent (scaled, not turned).
    internal override bool Hit(Ray ray) {
        Vector3 scale = transform.lossyScale;
        Vector3 mid = transform.position;
        return Math.Abs(ray.origin.x - mid.x) <= Math.Abs(size.x * scale.x) / 2
            && Math.Abs(ray.origin.y - mid.y) <= Math.Abs(size.y * scale.y) / 2;
    }
}

public class Material : Object {
    public Color color = Color.white;
    public Vector2 mainTextureScale = new Vector2(1, 1);

    /// <summary>
    /// Does nothing in this stub; Unity stores the value on the material's shader property of that
    /// name.
    /// </summary>
    public void SetFloat(string propertyName, float value) {}
}

public class Renderer : Component {
    public bool enabled = true;
    [SerializeField] private Material[] sharedMaterials = new Material[0];
    private readonly List<Material> owned = new List<Material>();

    // As in the engine, reading the materials gives this renderer its own copies of them.
    public Material[] materials {
        get {
            if (sharedMaterials.Length == 0) {
                sharedMaterials = new Material[] { new Material() };
            }
            for (int i = 0; i < sharedMaterials.Length; i++) {
                if ((object)sharedMaterials[i] != null && !owned.Contains(sharedMaterials[i])) {
                    sharedMaterials[i] = (Material)Instantiate(sharedMaterials[i]);
                    owned.Add(sharedMaterials[i]);
                }
            }
            return (Material[])sharedMaterials.Clone();
        }
        set { sharedMaterials = (Material[])value.Clone(); }
    }

    public Material material {
        get { return materials[0]; }
        set { materials = new Material[] { value }; }
    }
}

public class MeshRenderer : Renderer {}
public class SkinnedMeshRenderer : Renderer {}

public class TrailRenderer : Renderer {
    public float time = 5;
    public bool autodestruct;
}

public class ParticleEmitter : Component {
    public void ClearParticles() {}
}

public class ParticleAnimator : Component {
    public bool autodestruct;
}

public class AnimationClip : Object {
    public float length = 1;
}

// A played state counts as playing for its clip's length of game time.
public sealed class AnimationState {
    private double startedAt;
    private float stoppedAt;
    private bool on;

    public readonly string name;
    public AnimationClip clip;

    internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }

    public float length { get { return (object)clip == null ? 0 : clip.length; } }
    public float time {
        get { return on ? (float)(Engine.clock - startedAt) : stoppedAt; }
        set { startedAt = Engine.clock - value; stoppedAt = value; }
    }
    internal bool playing { get { return on && time < length; } }
    internal void Play() { if (!playing) { time = 0; } on = true; }
    internal void Stop() { on = false; stoppedAt = 0; }
}

public class Animation : Behaviour {
    public AnimationClip clip;
    public bool playAutomatically = true;
    [SerializeField] private string[] clipNames = new string[0];
    [SerializeField] private AnimationClip[] clips = new AnimationClip[0];
    private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

    // A state is made on demand, with the clip of that name when there is one.
    public AnimationState this[string name] {
        get {
            AnimationState state;
            if (!states.TryGetValue(name, out state)) {
                int index = Array.IndexOf(clipNames, name);
                state = new AnimationState(name, index >= 0 ? clips[index] : (object)clip != null && clip.name == name ? clip : null);
                states[name] = state;
            }
            return state;
        }
    }

    public void AddClip(AnimationClip newClip, string newName) {
        Array.Resize(ref clipNames, clipNames.Length + 1);
        Array.Resize(ref clips, clips.Length + 1);
        clipNames[clipNames.Length - 1] = newName;
        clips[clips.Length - 1] = newClip;
        this[newName].clip = newClip;
    }

    public bool isPlaying {
        get {
            foreach (AnimationState state in states.Values) {
                if (state.playing) {
                    return true;
                }
            }
            return false;
        }
    }

    public bool Play() { return (object)clip != null && Play(clip.name, PlayMode.StopSameLayer); }
    public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
    /// <summary>
    /// The mode is ignored: every other state is stopped, and true is returned even when no clip
    /// has that name, unlike Unity, which returns false when the animation cannot be played.
    /// </summary>
    public bool Play(string animation, PlayMode mode) {
        AnimationState state = this[animation];
        foreach (AnimationState other in states.Values) {
            if (other != state) {
                other.Stop();
            }
        }
        state.Play();
        return true;
    }

    /// <summary>
    /// Weight and fade length are ignored and the state simply plays, unlike Unity, which fades the
    /// state's weight toward targetWeight over fadeLength seconds.
    /// </summary>
    public void Blend(string animation, float targetWeight, float fadeLength) { this[animation].Play(); }
    public void Stop() { foreach (AnimationState state in states.Values) state.Stop(); }
    public void Rewind() { foreach (AnimationState state in states.Values) state.time = 0; }
    /// <summary>
    /// Empty here; in Unity this applies the current state of every playing animation to the
    /// object.
    /// </summary>
    public void Sample() {}

    internal override void OnLive() {
        if (playAutomatically && (object)clip != null) {
            Play();
        }
    }
}



public class AudioClip : Object {}

public class AudioSource : Behaviour {
    public AudioClip clip;
    public float volume = 1;
    public float pitch = 1;
    public bool ignoreListenerVolume;

    /// <summary>
    /// Both calls do nothing in this stub, whereas Unity starts playing the clip.
    /// </summary>
    public void Play() {}
    public void PlayOneShot(AudioClip oneShot, float volumeScale) {}
}

public static class AudioListener {
    public static float volume = 1;
}

public class GUITexture : Behaviour {
    public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
}
}
