// Stand-in for Unity's engine (UnityEngine), not Unity itself: objects and components, their lifecycle, messages,
// coroutines, a fixed time step, 2D circle contacts and the host's step loop, as far as the game's scripts call them.
// Translation only, no rendering, no collision response.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>The host's side of the engine: scenes to load, the step that advances the game.</summary>
public static class Engine
{
    public static readonly Dictionary<string, Action> Scenes = new();
    public static string Scene { get; private set; }
    internal static string pending;
    internal static bool building;
    internal static int frame;
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Routine> routines = new();
    internal static readonly List<Func<bool>> tickers = new();
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static HashSet<(Collider2D, Collider2D)> touching = new();

    /// <summary>A prefab: an object outside the scene that never wakes; Instantiate copies it into the scene.</summary>
    public static GameObject Prefab(string name)
    {
        var g = new GameObject(name) { asset = true };
        objects.Remove(g);
        return g;
    }

    /// <summary>Sets a field, private or not, as Unity's loader sets serialized fields.</summary>
    public static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);

    static FieldInfo Field(Type t, string name) => t.GetField(name, Members) ?? Field(t.BaseType, name);

    internal static MethodInfo Method(Type t, string name) => t == null ? null : t.GetMethod(name, Members) ?? Method(t.BaseType, name);

    internal static List<T> Each<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

    /// <summary>One fixed step of game time.</summary>
    public static void Step()
    {
        if (pending != null)
        {
            foreach (var g in objects.Where(o => o.transform.parent == null).ToList()) Object.Destroy(g);
            objects.Clear();
            tickers.Clear();
            Scene = pending;
            pending = null;
            building = true;
            Scenes[Scene]();
            building = false;
            foreach (var b in Each<MonoBehaviour>()) b.Sync();
        }
        frame++;
        while (Each<MonoBehaviour>().Find(b => b.live && !b.started) is { } fresh)
        {
            fresh.started = true;
            fresh.Call("Start");
        }
        // Only FixedUpdate is called each step. Update and LateUpdate never run here, unlike
        // Unity, which calls them every rendered frame.
        foreach (var b in Each<MonoBehaviour>()) if (b.live) b.Call("FixedUpdate");
        foreach (var r in Each<Rigidbody2D>()) r.Move();
        Contacts();
        foreach (var r in routines.ToList()) if (r.due <= frame && routines.Contains(r)) r.Next();
        tickers.RemoveAll(t => !t());
    }

    static void Contacts()
    {
        var cs = Each<Collider2D>().Where(c => c.enabled).ToList();
        var now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < cs.Count; i++)
            for (int j = i + 1; j < cs.Count; j++)
            {
                var a = cs[i].GetComponentInParent<Rigidbody2D>();
                var b = cs[j].GetComponentInParent<Rigidbody2D>();
                if ((a != null || b != null) && a != b && (cs[i].transform.position - cs[j].transform.position).magnitude < cs[i].radius + cs[j].radius)
                    now.Add((cs[i], cs[j]));
            }
        // Only pairs that begin touching raise messages. Unity also sends OnTriggerStay2D,
        // OnTriggerExit2D and the collision Stay and Exit messages, which this stub never sends.
        var enter = now.Except(touching).ToList();
        touching = now;
        foreach (var (a, b) in enter) { Touch(a, b); Touch(b, a); }
    }

    static void Touch(Collider2D self, Collider2D other)
    {
        if (self.isTrigger || other.isTrigger) self.gameObject.SendMessage("OnTriggerEnter2D", other, SendMessageOptions.DontRequireReceiver);
        else self.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = other }, SendMessageOptions.DontRequireReceiver);
    }
}

internal class Routine
{
    internal MonoBehaviour owner;
    internal IEnumerator body;
    internal int due;
    internal bool invoke;

    internal void Next()
    {
        if (!body.MoveNext()) { Engine.routines.Remove(this); return; }
        // Coroutines resume on fixed steps, while Unity checks the elapsed time each frame. A wait
        // is rounded up to whole 0.02-second steps, at least one, so 0.05 s gives ceil(2.5 -
        // 0.001) = 3 steps and 0.04 s gives 2.
        due = Engine.frame + (body.Current is WaitForSeconds w ? Math.Max(1, (int)Math.Ceiling(w.seconds / Time.deltaTime - 1e-3)) : 1);
    }
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Object
{
    public string name { get; set; }

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);

    /// <summary>Copies the hierarchy with new components, copies their serialized fields with references into the
    /// hierarchy pointed at the copies, then wakes the copy.</summary>
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
    {
        var go = original as GameObject ?? ((Component)(object)original).gameObject;
        var map = new Dictionary<object, object>();
        var copy = Copy(go, map);
        copy.name += "(Clone)";
        foreach (var (from, to) in map)
            for (var t = from.GetType(); from is Component && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(Engine.Members))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) f.SetValue(to, Map(f.GetValue(from), map));
        copy.transform.Attach(parent);
        if (worldPositionStays) copy.transform.position = go.transform.position;
        copy.Wake();
        return (T)map[original];
    }

    static GameObject Copy(GameObject o, Dictionary<object, object> map)
    {
        var c = new GameObject(o.name) { tag = o.tag, activeSelf = o.activeSelf };
        map[o] = c;
        foreach (var k in o.components) map[k] = k.GetType() == typeof(Transform) ? c.transform : c.Add(k.GetType());
        foreach (var t in o.transform.children) Copy(t.gameObject, map).transform.Attach(c.transform);
        return c;
    }

    static object Map(object v, Dictionary<object, object> map)
    {
        if (v != null && map.TryGetValue(v, out var m)) return m;
        if (v is not IList || v is not Array && !v.GetType().IsGenericType) return v;
        var r = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
        for (int i = 0; i < r.Count; i++) r[i] = Map(r[i], map);
        return r;
    }

    /// <summary>Takes an object out of the scene: OnDisable, then OnDestroy.</summary>
    public static void Destroy(Object o)
    {
        // Only GameObjects are handled here, and at once. Passing a component does nothing, while
        // Unity removes that component and delays any destruction to the end of the frame.
        if (o is not GameObject g || g.destroyed) return;
        g.transform.Attach(null);
        var all = g.Tree();
        foreach (var x in all) { x.destroyed = true; Engine.objects.Remove(x); }
        foreach (var b in all.SelectMany(x => x.components).OfType<MonoBehaviour>())
        {
            b.Sync();
            if (b.awoken) b.Call("OnDestroy");
        }
    }

    public static T[] FindObjectsOfType<T>() where T : Object => Engine.Each<T>().ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool asset, destroyed;
    public string tag = "Untagged";
    public bool activeSelf { get; internal set; } = true;
    public Transform transform => (Transform)components[0];

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        Add(typeof(Transform));
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);

    public bool CompareTag(string t) => tag == t;

    public void SetActive(bool value)
    {
        activeSelf = value;
        Wake();
    }

    internal void Wake()
    {
        foreach (var b in Tree().SelectMany(x => x.components).OfType<MonoBehaviour>().ToList()) b.Sync();
    }

    internal List<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this).ToList();

    internal Component Add(Type t)
    {
        var c = (Component)Activator.CreateInstance(t, true);
        c.gameObject = this;
        if (c is Transform && components.Count > 0) components[0] = c;
        else components.Add(c);
        return c;
    }

    /// <summary>
    /// RequireComponent is ignored here, so no required components come with the new one, unlike
    /// Unity's AddComponent, which adds them.
    /// </summary>
    public T AddComponent<T>() where T : Component
    {
        var c = Add(typeof(T));
        (c as MonoBehaviour)?.Sync();
        return (T)c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => Tree().Where(x => x.activeInHierarchy).SelectMany(x => x.components).OfType<T>().ToArray();
    public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

    public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
        Send(method, value, options, new[] { this });

    public void BroadcastMessage(string method, SendMessageOptions options) => BroadcastMessage(method, null, options);

    public void BroadcastMessage(string method, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
        Send(method, value, options, Tree().Where(x => x == this || x.activeInHierarchy));

    /// <summary>Gathers every receiver first, enabled or not, then calls each; a method without parameters
    /// is called even when a value is sent.</summary>
    static void Send(string method, object value, SendMessageOptions options, IEnumerable<GameObject> to)
    {
        var calls = (from g in to
                     from b in g.components.OfType<MonoBehaviour>()
                     let m = Engine.Method(b.GetType(), method)
                     where m != null
                     select (b, m)).ToList();
        if (calls.Count == 0 && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {method} has no receiver!");
        foreach (var (b, m) in calls) m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public bool CompareTag(string t) => gameObject.CompareTag(t);
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
    public void BroadcastMessage(string method, SendMessageOptions options) => gameObject.BroadcastMessage(method, options);
    public void BroadcastMessage(string method, object value, SendMessageOptions options) => gameObject.BroadcastMessage(method, value, options);
}

public class Transform : Component
{
    public Vector3 localPosition, localScale = new(1, 1, 1);
    internal readonly List<Transform> children = new();
    public Transform parent { get; private set; }

    public Vector3 position
    {
        // Parent rotation and localScale are ignored, so the world position is the sum of local
        // positions up the chain, while Unity applies each parent's rotation and scale.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        var world = position;
        Attach(p);
        if (worldPositionStays) position = world;
        gameObject.Wake();
    }

    internal void Attach(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }
}

public class RectTransform : Transform { }

public class Behaviour : Component
{
    [SerializeField] bool on = true;

    public bool enabled
    {
        get => on;
        set { on = value; (this as MonoBehaviour)?.Sync(); }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, live, started;

    /// <summary>Awake when first active, then OnEnable or OnDisable as it goes live or not; deactivation stops its
    /// coroutines, and destruction its Invoke calls too.</summary>
    internal void Sync()
    {
        if (Engine.building) return;
        bool active = gameObject.activeInHierarchy;
        if (active && !awoken) { awoken = true; Call("Awake"); }
        if (!active) Engine.routines.RemoveAll(r => r.owner == this && (!r.invoke || gameObject.destroyed));
        if (live != (active && enabled)) { live = !live; Call(live ? "OnEnable" : "OnDisable"); }
    }

    internal void Call(string method) => Engine.Method(GetType(), method)?.Invoke(this, null);

    public void StartCoroutine(IEnumerator routine) => Run(routine, false);

    public void Invoke(string method, float time) => Run(Later(method, time), true);

    public void CancelInvoke() => Engine.routines.RemoveAll(r => r.owner == this && r.invoke);

    void Run(IEnumerator body, bool invoke)
    {
        var r = new Routine { owner = this, body = body, invoke = invoke };
        Engine.routines.Add(r);
        r.Next();
    }

    IEnumerator Later(string method, float time)
    {
        yield return new WaitForSeconds(time);
        Call(method);
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public static class Time
{
    /// <summary>
    /// Fixed at 0.02 everywhere, while Unity gives the fixed step only inside FixedUpdate and the
    /// frame's own time elsewhere.
    /// </summary>
    public static float deltaTime => 0.02f;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public static class Mathf
{
    public static float Sign(float f) => f >= 0 ? 1 : -1;
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 up => new(0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => default;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public void Set(float x, float y, float z) => this = new(x, y, z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    /// <summary>
    /// Prints only x and y, while Unity's Vector3 text also includes z.
    /// </summary>
    public override string ToString() => $"({x:0.00}, {y:0.00})";
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    Vector2? target;

    public void MovePosition(Vector2 position) => target = position;

    internal void Move()
    {
        transform.position = target ?? (Vector2)transform.position + velocity * Time.deltaTime;
        target = null;
    }
}

/// <summary>A circle collider.</summary>
public class Collider2D : Behaviour
{
    public float radius = 0.5f;
    public bool isTrigger;
}

public class Collision2D
{
    public Collider2D collider { get; internal set; }
}

public class Animator : Behaviour
{
    readonly Dictionary<int, float> floats = new();
    /// <summary>
    /// string.GetHashCode on modern .NET can change between runs, so ids here are not stable across
    /// processes, while Unity hashes a name to the same id every time.
    /// </summary>
    public static int StringToHash(string name) => name.GetHashCode();
    public void SetFloat(int id, float value) => floats[id] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(StringToHash(name));
}

/// <summary>Placeholder art: a name only.</summary>
public class Sprite : Object { }

public class SpriteRenderer : Component
{
    public Sprite sprite;
}

public class TrailRenderer : Component
{
    /// <summary>Nothing is drawn here, so there are no trail points to clear.</summary>
    public void Clear() { }
}

public class CanvasGroup : Behaviour
{
    public float alpha = 1;
    public bool blocksRaycasts = true;
}

[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public class MinAttribute : Attribute { public MinAttribute(float min) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
