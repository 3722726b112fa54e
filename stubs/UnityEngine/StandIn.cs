// Stand-in for UnityEngine (Unity 3.x/4.x API), run headless by the host; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sig = System.Collections.Generic.List<(System.Reflection.MethodInfo f, System.Type p)>;

namespace UnityEngine;

// Host side, not Unity's API. A message (Awake, Update...) that throws goes to Console.Error and Errors; the frame goes on.
public static class StandIn
{
    public static readonly List<string> Log = new();
    public static readonly List<Exception> Errors = new();
    public static event Action<string, object[]> evtExternalCall;

    internal class Call { public MonoBehaviour b; public string m; public double at; public int frame; }
    internal static readonly object None = new object();
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Object> doomed = new();
    internal static readonly List<Call> invokes = new();
    static readonly List<Coroutine> routines = new();
    static readonly List<string> sceneNames = new();
    static readonly List<Action> sceneBuilders = new();
    static readonly Dictionary<(int, int), Collider[]> contacts = new();
    static readonly Dictionary<(Type, string), Sig> methods = new();
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static int building;
    static bool stepping;
    static string pendingLevel;

    // Destroys everything (without messages); clears prefs, scenes, logs, errors, input, time.
    public static void Reset()
    {
        foreach (var g in objects) foreach (var c in g.comps) c.destroyed = g.destroyed = true;
        objects.Clear(); doomed.Clear(); invokes.Clear(); routines.Clear(); contacts.Clear();
        sceneNames.Clear(); sceneBuilders.Clear(); Log.Clear(); Errors.Clear();
        evtExternalCall = null;
        building = 0; stepping = false; pendingLevel = null;
        PlayerPrefs.d.Clear();
        Input.keys.Clear(); Input.nextKeys.Clear(); Input.axes.Clear();
        Input.currentTouches = Input.nextTouches = new Touch[0];
        Time.now = 0; Time.frameCount = 0; Time.timeScale = 1f;
        Time.deltaTime = Time.smoothDeltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
        Application.platform = RuntimePlatform.Android; Application.loadedLevelName = "";
        Application.targetFrameRate = -1;
        Screen.width = 1024; Screen.height = 768;
        AudioListener.volume = 1f;
    }

    public static void RegisterScene(string name, Action builder)
    {
        if (!sceneNames.Contains(name)) { sceneNames.Add(name); sceneBuilders.Add(null); }
        sceneBuilders[sceneNames.IndexOf(name)] = builder;
    }

    // Runs the action with Awake deferred; then every active scene object gets Awake, then OnEnable.
    public static void Build(Action builder) { building++; try { builder(); } finally { if (--building == 0) Wake(new List<GameObject>(objects)); } }

    // New prefab root: it and its children are never updated, found or awoken.
    public static GameObject Asset(string name) => new GameObject(name) { asset = true };

    public static void Step(float dt)
    {
        Time.frameCount++;
        Time.unscaledDeltaTime = dt;
        Time.deltaTime = Time.smoothDeltaTime = dt * Time.timeScale;
        Time.now += Time.deltaTime;
        Time.realtimeSinceStartup += dt;
        Input.keys.UnionWith(Input.nextKeys); Input.nextKeys.Clear();
        Input.currentTouches = Input.nextTouches; Input.nextTouches = new Touch[0];
        stepping = true;
        try
        {
            List<Behaviour> bs = LiveBehaviours();
            foreach (var b in bs) if (b.live && !b.started) { b.started = true; Send(b, "Start", None); }
            foreach (var b in bs) if (b.live && b.started) Send(b, "Update", None);
            foreach (var c in invokes.ToArray())
                if (c.b.destroyed) invokes.Remove(c);
                else if (c.frame < Time.frameCount && Time.now + 1e-5 >= c.at && invokes.Remove(c)) Send(c.b, c.m, None);
            Routines(false);
            foreach (var b in bs) if (b.live && b.started) Send(b, "LateUpdate", None);
            // Trigger messages are handled here after LateUpdate, whereas Unity runs physics and
            // sends its trigger messages before Update; FixedUpdate is never sent by this loop.
            Physics();
            Routines(true);
            foreach (var g in Scene()) foreach (var c in g.comps) (c as AudioSource)?.Tick(dt);
            while (doomed.Count > 0) { Object o = doomed[0]; doomed.RemoveAt(0); DestroyNow(o); }
            objects.RemoveAll(g => g.destroyed);
            if (pendingLevel != null) { string l = pendingLevel; pendingLevel = null; Load(l); }
        }
        finally { stepping = false; Input.keys.Clear(); Input.currentTouches = new Touch[0]; }
    }

    public static void Run(float seconds, float dt = 1f / 60f) { for (double t = 0; t < seconds - dt * 1e-3; t += dt) Step(dt); }
    public static void PressKey(KeyCode key) => Input.nextKeys.Add(key);
    public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
    public static void SetTouches(params Touch[] touches) => Input.nextTouches = (Touch[])(touches ?? new Touch[0]).Clone();
    public static void SetPlatform(RuntimePlatform platform) => Application.platform = platform;
    public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
    // The device's trust store: once set, WWW trusts certificates that chain to this root.
    public static void SetTrustedRoot(System.Security.Cryptography.X509Certificates.X509Certificate2 root) => WWW.trustedRoot = root;
    public static void ApplicationPause(bool paused) { foreach (var b in LiveBehaviours()) Send(b, "OnApplicationPause", paused); }

    internal static void RaiseExternalCall(string f, object[] args) => evtExternalCall?.Invoke(f, args);
    static void Report(Exception x) { Console.Error.WriteLine(x); Errors.Add(x); }

    static bool Live(GameObject g) => !g.destroyed && !g.transform.root.gameObject.asset && g.activeInHierarchy;
    // Active scene objects, in creation order.
    internal static IEnumerable<GameObject> Scene() { for (int i = 0; i < objects.Count; i++) if (Live(objects[i])) yield return objects[i]; }
    internal static IEnumerable<Object> Find(Type t) => Scene().SelectMany(g => g.comps.ToArray()).Where(t.IsInstanceOfType);
    static List<Behaviour> LiveBehaviours()
    {
        var l = new List<Behaviour>();
        foreach (var g in objects) foreach (var c in g.comps) if (c is Behaviour b && b.live) l.Add(b);
        return l;
    }
    internal static List<GameObject> Subtree(GameObject g)
    {
        List<GameObject> l = new List<GameObject> { g };
        for (int i = 0; i < l.Count; i++) foreach (var k in l[i].transform.kids) l.Add(k.gameObject);
        return l;
    }
    internal static Component Attach(GameObject g, Type t) { var c = (Component)Activator.CreateInstance(t, true); c.go = g; g.comps.Add(c); return c; }

    // Awake for not yet awoken behaviours of active scene objects, then OnEnable; nothing inside Build.
    internal static void Wake(List<GameObject> gos)
    {
        if (building > 0) return;
        var l = new List<Behaviour>();
        foreach (var g in gos) if (Live(g)) foreach (var c in g.comps) if (c is Behaviour b && !b.awoken) l.Add(b);
        foreach (var b in l) if (!b.awoken && !b.destroyed && Live(b.go)) { b.awoken = true; Send(b, "Awake", None); }
        foreach (var b in l) Refresh(b);
    }

    // After an activation change: Awake, OnEnable/OnDisable, coroutines of inactive objects stopped.
    internal static void Activated(GameObject g)
    {
        if (g.destroyed) return;
        var sub = Subtree(g);
        Wake(sub);
        foreach (var x in sub)
            foreach (var c in x.comps.ToArray())
                if (c is Behaviour b) { Refresh(b); if (!Live(x) && b is MonoBehaviour m) StopRoutines(m); }
    }

    internal static void Refresh(Behaviour b)
    {
        bool want = b.awoken && b.on && !b.destroyed && Live(b.go);
        if (want != b.live) Send(b, (b.live = want) ? "OnEnable" : "OnDisable", None);
    }

    static void DestroyNow(Object o)
    {
        // Destroying a Transform is ignored without a message here; Unity refuses it and logs an
        // error.
        if (o.destroyed || o is Transform) return;
        GameObject g = o as GameObject;
        if (g is null && !(o is Component)) { o.destroyed = true; return; }
        var cs = g is null ? new List<Component> { (Component)o } : Subtree(g).SelectMany(x => x.comps).ToList();
        foreach (var c in cs) if (c is Behaviour b && b.live) { b.live = false; Send(b, "OnDisable", None); }
        foreach (var c in cs) if (c is Behaviour b && b.awoken) Send(b, "OnDestroy", None);
        foreach (var c in cs)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m) { StopRoutines(m); invokes.RemoveAll(i => ReferenceEquals(i.b, m)); }
            if (g is null) c.go.comps.Remove(c); else c.go.destroyed = true;
        }
        g?.transform.SetParent(null);
    }

    internal static void LoadLevel(string name) { if (stepping) pendingLevel = name; else Load(name); }
    static void Load(string name)
    {
        int i = sceneNames.IndexOf(name);
        if (i < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
        foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parent is null && !g.keep && !g.asset) DestroyNow(g);
        objects.RemoveAll(g => g.destroyed);
        Application.loadedLevelName = name;
        try { Build(sceneBuilders[i]); } catch (Exception x) { Report(x); }
        foreach (var b in LiveBehaviours()) Send(b, "OnLevelWasLoaded", i);
    }

    static Sig Methods(Type t, string m)
    {
        if (methods.TryGetValue((t, m), out var l)) return l;
        l = new Sig();
        for (Type x = t; x != typeof(MonoBehaviour); x = x.BaseType)
            foreach (var f in x.GetMethods(All))
            {
                ParameterInfo[] ps = f.GetParameters();
                if (f.Name == m && ps.Length <= 1 && !f.ContainsGenericParameters) l.Add((f, ps.Length == 1 ? ps[0].ParameterType : null));
            }
        return methods[(t, m)] = l;
    }

    // Calls m on a MonoBehaviour: the 1-parameter overload taking arg, else the 0-parameter one (arg dropped).
    internal static bool Send(Component c, string m, object arg)
    {
        if (!(c is MonoBehaviour)) return false;
        MethodInfo mi = null; object[] args = null;
        Sig l = Methods(c.GetType(), m);
        if (arg != None)
            foreach (var x in l)
                if (x.p != null && (arg == null ? !x.p.IsValueType : x.p.IsInstanceOfType(arg))) { mi = x.f; args = new[] { arg }; break; }
        mi = mi ?? l.Find(x => x.p == null).f;
        if (mi == null) return false;
        try { if (mi.Invoke(c, args) is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e); }
        catch (TargetInvocationException ex) { Report(ex.InnerException); }
        return true;
    }

    internal static void SendMessage(GameObject g, string m, object v, SendMessageOptions o)
    {
        bool got = false;
        if (!g.destroyed && g.activeInHierarchy)
            foreach (var c in g.comps.ToArray()) if (!c.destroyed) got |= Send(c, m, v);
        if (!got && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
    }

    internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator e)
    {
        if (b.destroyed || !Live(b.go)) { Debug.LogError("Coroutine couldn't be started: '" + b.go.name + "' is inactive"); return null; }
        var c = new Coroutine { b = b, e = e };
        routines.Add(c); Advance(c);
        return c;
    }
    // Runs up to the next yield: null = next frame, WaitForSeconds (scaled), WaitForEndOfFrame, IEnumerator/Coroutine = its end.
    static void Advance(Coroutine c)
    {
        try { if (!c.e.MoveNext()) { End(c); return; } }
        catch (Exception x) { Report(x); End(c); return; }
        object y = c.e.Current is IEnumerator n ? StartRoutine(c.b, n) : c.e.Current;
        if (y is WaitForSeconds w) c.at = Time.now + w.s;
        c.wait = y; c.frame = Time.frameCount;
    }
    static void End(Coroutine c) { c.done = true; routines.Remove(c); }
    internal static void StopRoutines(MonoBehaviour b) { foreach (var c in routines.ToArray()) if (ReferenceEquals(c.b, b)) End(c); }
    static void Routines(bool endOfFrame)
    {
        foreach (var c in routines.ToArray())
        {
            if (c.done) continue;
            if (c.b.destroyed) { End(c); continue; }
            if (c.wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && c.frame < Time.frameCount
                && (c.wait is Coroutine k ? k.done : !(c.wait is WaitForSeconds) || Time.now + 1e-5 >= c.at)) Advance(c);
        }
    }

    static bool Valid(Collider k) => !k.destroyed && k.enabled && Live(k.go);
    static bool Overlap(Collider a, Collider b)
    {
        // The center is added in world units, without the object's rotation or scale, and the
        // boxes stay axis-aligned, unlike Unity, where a BoxCollider's center and size are local
        // to its rotated, scaled transform; boxes that only touch (equal distance) count as
        // overlapping.
        Vector3 d = a.transform.position + a.center - b.transform.position - b.center;
        Vector3 sa = Vector3.Scale(a.size, a.transform.lossyScale), sb = Vector3.Scale(b.size, b.transform.lossyScale);
        return Math.Abs(d.x) * 2 <= Math.Abs(sa.x) + Math.Abs(sb.x) && Math.Abs(d.y) * 2 <= Math.Abs(sa.y) + Math.Abs(sb.y)
            && Math.Abs(d.z) * 2 <= Math.Abs(sa.z) + Math.Abs(sb.z);
    }
    static void Trigger(Collider a, Collider b, string m)
    {
        foreach (var c in a.go.comps.ToArray()) Send(c, m, b);
        foreach (var c in b.go.comps.ToArray()) Send(c, m, a);
    }
    // OnTriggerEnter/Exit for overlapping boxes, one a trigger; a pair that turned invalid is dropped silently.
    static void Physics()
    {
        var cs = new List<Collider>();
        foreach (var g in Scene()) foreach (var c in g.comps) if (c is Collider k && k.enabled) cs.Add(k);
        var seen = new HashSet<(int, int)>();
        for (int i = 0; i < cs.Count; i++)
            for (int j = i + 1; j < cs.Count; j++)
            {
                Collider a = cs[i], b = cs[j];
                // Unlike Unity, no Rigidbody is needed for a pair to send trigger messages, and
                // OnTriggerStay is never sent, only Enter when the pair first overlaps and Exit
                // when it stops.
                if (!(a.isTrigger || b.isTrigger) || !Valid(a) || !Valid(b) || !Overlap(a, b)) continue;
                int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                (int, int) key = ia < ib ? (ia, ib) : (ib, ia);
                if (seen.Add(key) && contacts.TryAdd(key, new[] { a, b })) Trigger(a, b, "OnTriggerEnter");
            }
        foreach (var kv in new List<KeyValuePair<(int, int), Collider[]>>(contacts))
            if (!seen.Contains(kv.Key) && contacts.Remove(kv.Key) && Valid(kv.Value[0]) && Valid(kv.Value[1]))
                Trigger(kv.Value[0], kv.Value[1], "OnTriggerExit");
    }

    // Clones o's whole GameObject hierarchy, re-pointing references into it, then wakes it.
    internal static Object Clone(Object o)
    {
        GameObject src = o as GameObject ?? (o as Component)?.gameObject;
        if (!src) return null;
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject root = Copy(src.transform, null, map).gameObject; root.name += "(Clone)";
        foreach (var kv in map)
            if (kv.Key is Component s && !(s is Transform))
            {
                if (s is Behaviour sb) ((Behaviour)kv.Value).on = sb.on;
                CopyFields(s, kv.Value, map);
            }
        Wake(Subtree(root));
        return map[o];
    }
    static Transform Copy(Transform s, Transform p, Dictionary<Object, Object> map)
    {
        GameObject sg = s.gameObject, g = new GameObject(sg.name) { tag = sg.tag, self = sg.self };
        Transform t = g.transform; t.SetParent(p);
        t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
        map[sg] = g; map[s] = t;
        foreach (var c in sg.comps) if (!(c is Transform)) map[c] = Attach(g, c.GetType());
        foreach (var k in s.kids) Copy(k, t, map);
        return t;
    }
    // Public instance fields; not delegates, readonly or [NonSerialized] ones.
    static void CopyFields(object s, object d, Dictionary<Object, Object> map)
    {
        // Only public fields are copied, so a private field Unity would serialize with
        // [SerializeField] keeps its default in the clone, while public fields of any type are
        // copied, and class instances other than arrays and List<T> are shared by reference,
        // unlike Unity, which deep-copies serializable classes and skips unserializable types.
        for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            foreach (var f in t.GetFields(All))
                if (f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    f.SetValue(d, Remap(f.GetValue(s), map));
    }
    // Objects inside the clone re-pointed; arrays and List<T> copied into new ones.
    static object Remap(object v, Dictionary<Object, Object> map)
    {
        if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
        if (v is Array a && a.Rank == 1)
        {
            var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
            return n;
        }
        Type t = v?.GetType();
        if (t != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var n = (IList)Activator.CreateInstance(t);
            foreach (var x in (IList)v) n.Add(Remap(x, map));
            return n;
        }
        return v;
    }
}
