// Stand-in for UnityEngine (Unity 3.x/4.x API), run headless by the host; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    static int lastId;
    readonly int id = ++lastId;
    string sName;
    internal bool destroyed;

    public virtual string name { get => sName; set => sName = value; }
    public int GetInstanceID() => id;
    public override int GetHashCode() => id;
    public override bool Equals(object o) => o == null ? destroyed : o is Object x && this == x;
    static bool Dead(Object o) => (object)o == null || o.destroyed;
    // A destroyed object equals null, as in Unity.
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);

    /// <summary>
    /// Instantiate(null) returns null here, unlike Unity, which throws an ArgumentException for a
    /// null original.
    /// </summary>
    public static Object Instantiate(Object o) => StandIn.Clone(o);
    // Takes effect at the end of the frame.
    public static void Destroy(Object o) { if (o) StandIn.doomed.Add(o); }
    public static void DontDestroyOnLoad(Object o) { GameObject go = o as GameObject ?? (o as Component)?.gameObject; if (go) go.transform.root.gameObject.keep = true; }
    public static Object FindObjectOfType(Type t) { foreach (var o in StandIn.Find(t)) return o; return null; }
    public static Object[] FindObjectsOfType(Type t) => new List<Object>(StandIn.Find(t)).ToArray();
    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new();
    internal bool self = true, keep, asset;
    public string tag = "Untagged";

    public GameObject(string name) { this.name = name; comps.Add(new Transform { go = this }); StandIn.objects.Add(this); }

    public Transform transform => (Transform)comps[0];
    public Collider collider => GetComponent<Collider>();
    public Camera camera => GetComponent<Camera>();
    public bool activeSelf => self;
    public bool activeInHierarchy => self && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
    public void SetActiveRecursively(bool b) { foreach (var g in StandIn.Subtree(this)) g.self = b; StandIn.Activated(this); }

    // Awake + OnEnable at once on an active scene object (deferred inside StandIn.Build).
    public Component AddComponent(Type t) { Component c = StandIn.Attach(this, t); StandIn.Wake(new List<GameObject> { this }); return c; }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component GetComponent(Type t) => comps.Find(t.IsInstanceOfType);
    public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
    public T[] GetComponents<T>() where T : Component => comps.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray();
    // Self included; without includeInactive nothing at or under an inactive object.
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { var l = new List<T>(); Collect(transform, includeInactive, l); return l.ToArray(); }
    static void Collect<T>(Transform t, bool all, List<T> l) where T : Component
    {
        if (!all && !t.gameObject.activeInHierarchy) return;
        foreach (var c in t.gameObject.comps) if (c is T x) l.Add(x);
        foreach (var k in t.kids) Collect(k, all, l);
    }

    public void SendMessage(string m, object v) => StandIn.SendMessage(this, m, v, SendMessageOptions.RequireReceiver);
    public void SendMessage(string m, object v, SendMessageOptions o) => StandIn.SendMessage(this, m, v, o);

    /// <summary>
    /// Any tag string is accepted and a missing match gives null, unlike Unity, which throws when
    /// the tag is not defined in the tag manager.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) { foreach (var g in StandIn.Scene()) if (g.tag == tag) return g; return null; }
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public Collider collider => go.collider;
    public T GetComponent<T>() where T : Component => go.GetComponent<T>();
    public T[] GetComponents<T>() where T : Component => go.GetComponents<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => go.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    internal bool on = true, awoken, started, live;
    // Toggling sends OnEnable/OnDisable to an awoken behaviour of an active scene object.
    public bool enabled { get => on; set { if (on != value) { on = value; StandIn.Refresh(this); } } }
}

public class MonoBehaviour : Behaviour
{
    // Calls the 0-parameter method after delay seconds of scaled time.
    public void Invoke(string methodName, float delay) => StandIn.invokes.Add(new StandIn.Call { b = this, m = methodName, at = Time.now + delay, frame = Time.frameCount });
    public Coroutine StartCoroutine(IEnumerator routine) => StandIn.StartRoutine(this, routine);
    public void StopAllCoroutines() => StandIn.StopRoutines(this);
}

public class Transform : Component
{
    Transform par;
    internal readonly List<Transform> kids = new();
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    // Setting it keeps the local values.
    public Transform parent
    {
        get => par;
        // Unlike Unity, where assigning parent keeps the world position, rotation and scale and
        // recomputes the local values, this keeps the local values, so the world pose changes with
        // the new parent; a parent that would make a cycle is ignored without a message.
        set
        {
            if (ReferenceEquals(par, value)) return;
            for (Transform t = value; !(t is null); t = t.par) if (ReferenceEquals(t, this)) return;
            SetParent(value);
            StandIn.Activated(go);
        }
    }
    internal void SetParent(Transform p) { par?.kids.Remove(this); par = p; p?.kids.Add(this); }
    public Transform root => par is null ? this : par.root;
    public int childCount => kids.Count;
    public Transform GetChild(int i) => kids[i];

    public Vector3 position
    {
        get => par is null ? localPosition : par.TransformPoint(localPosition);
        set => localPosition = par is null ? value : par.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => par is null ? localRotation : par.rotation * localRotation;
        set => localRotation = par is null ? value : Quaternion.Inverse(par.rotation) * value;
    }
    public Vector3 lossyScale => par is null ? localScale : Vector3.Scale(par.lossyScale, localScale);
    public Vector3 TransformPoint(Vector3 p) { Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p); return par is null ? v : par.TransformPoint(v); }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        Vector3 v = Quaternion.Inverse(localRotation) * ((par is null ? p : par.InverseTransformPoint(p)) - localPosition), s = localScale;
        return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
    }
}

// Axis-aligned box at transform.position + center, size × lossyScale.
public class Collider : Component { public bool enabled = true, isTrigger; public Vector3 center, size = Vector3.one; }

public class BoxCollider : Collider { }

public class Camera : Behaviour { public float far = 1000f, fieldOfView = 60f; public float[] layerCullDistances = new float[32]; }

public class GUIText : Behaviour { public string text = ""; }

public class TextAsset : Object { public TextAsset(string text) { this.text = text; } public string text { get; } }

public class AudioClip : Object { public AudioClip(string name, float length) { this.name = name; this.length = length; } public float length { get; } }

// Time advances by real dt × pitch each frame; a non-looping source stops at clip.length.
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1f, pitch = 1f;
    public bool loop;
    public float time { get; set; }
    public bool isPlaying { get; private set; }
    public void Play() { time = 0; isPlaying = clip != null; }
    public void Pause() => isPlaying = false;
    public void Stop() { time = 0; isPlaying = false; }
    /// <summary>
    /// The body is empty, so nothing plays and isPlaying, time and clip stay as they were, unlike
    /// Unity, which plays the clip once at volume × volumeScale.
    /// </summary>
    public void PlayOneShot(AudioClip c, float volumeScale) { }
    internal void Tick(float dt)
    {
        if (!isPlaying || clip == null || (time += dt * pitch) < clip.length) return;
        if (loop && clip.length > 0) time %= clip.length; else Stop();
    }
}

public class AudioListener : Behaviour { public static float volume { get; set; } = 1f; }

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal readonly float s; public WaitForSeconds(float seconds) { s = seconds; } }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class Coroutine : YieldInstruction { internal MonoBehaviour b; internal IEnumerator e; internal object wait; internal double at; internal int frame; internal bool done; }

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
