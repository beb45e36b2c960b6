// A plain stand-in for the Unity engine, which can't run here: only the members the game's scripts
// call, and the engine's part of a frame. It draws nothing. Beyond Unity's own names it adds what
// the host needs: Engine.Frame and Engine.Clear, Input.Press and Input.SetAxis, Resources.Register.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object {
    public string name;
    internal bool destroyed;

    // A destroyed Object compares equal to null, as in Unity.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Marks the object destroyed and detaches it at once, whereas Unity finishes destroying only
    /// after the current frame's updates.
    /// </summary>
    public static void Destroy(Object o) {
        o.destroyed = true;
        if (o is Component c)
            c.gameObject.components.Remove(c);
        if (o is GameObject g) {
            GameObject.all.Remove(g);
            g.components.ForEach(k => k.destroyed = true);
            foreach (var child in GameObject.all.Where(x => ReferenceEquals(x.transform.parent, g.transform)).ToArray())
                Destroy(child);
        }
    }

    /// <summary>
    /// Only a Prefab from Resources.Load can be instantiated here, and it is built afresh. Unity
    /// copies any Object it is given.
    /// </summary>
    public static Object Instantiate(Object original) => ((Prefab)original).build();

    public static T FindObjectOfType<T>() => Engine.Live<T>().FirstOrDefault();

    // Scenes load additively here, so nothing is unloaded.
    public static void DontDestroyOnLoad(Object o) { }
}

class Prefab : Object {
    internal Func<GameObject> build;
}

public class GameObject : Object {
    internal static List<GameObject> all = new List<GameObject>();
    internal List<Component> components = new List<Component>();
    public Transform transform;
    public string tag = "Untagged";
    public bool activeSelf = true;

    public GameObject(string name) {
        this.name = name;
        all.Add(this);
        AddComponent<Transform>();
    }

    public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only sets the flag: no OnEnable or OnDisable is sent, and a script added while inactive
    /// never gets Awake. Unity sends all three.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new() {
        T c = new T { gameObject = this };
        if (c is Transform t) {
            components.Remove(transform);
            transform = t;
        }
        components.Add(c);
        (c as MonoBehaviour)?.Send("Awake");
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
}

public class Component : Object {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component {
    /// <summary>
    /// Positions have no parent link here: moving a parent leaves its children where they are,
    /// unlike in Unity.
    /// </summary>
    public Vector3 position;
    public Vector3 localScale = Vector3.one;
    public Quaternion rotation;
    public Transform parent;
    public void Rotate(Vector3 eulers) => rotation = new Quaternion(rotation.eulerAngles + eulers);
}

public class RectTransform : Transform { }

public class MonoBehaviour : Component {
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine) {
        var c = new Coroutine { owner = this, routine = routine };
        Coroutine.all.Add(c);
        c.Step();
        return c;
    }

    // Messages reach private and protected methods by name, as in Unity.
    internal void Send(string message, params object[] args) {
        if (this != null && gameObject.activeInHierarchy)
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }
}

public class Coroutine {
    internal static List<Coroutine> all = new List<Coroutine>();
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    object wait;
    float until;

    // Goes on when its wait is over; stops with its owner.
    internal void Step() {
        if (owner == null || !owner.gameObject.activeInHierarchy)
            done = true;
        else if (Time.time < until || wait is Coroutine c && !c.done)
            return;
        else if (routine.MoveNext()) {
            wait = routine.Current;
            if (wait is WaitForSeconds w)
                until = Time.time + w.seconds;
            return;
        }
        done = true;
        all.Remove(this);
    }
}

public class WaitForSeconds {
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class Rigidbody2D : Component {
    public Vector3 velocity;
    internal HashSet<Collider2D> touching = new HashSet<Collider2D>();
}

// A box of its transform's localScale.
public class Collider2D : Component {
    public bool isTrigger;
}

public class Collision2D {
    public Collider2D collider;
}

public static class Engine {
    internal static List<Object> loads = new List<Object>();

    // Runs one frame of the given length: the scenes asked for since the last one, Start, FixedUpdate, a
    // physics step, Update, then the coroutines.
    public static void Frame(float seconds) {
        // FixedUpdate runs exactly once per frame, with the frame's length as its step. Unity runs
        // it at its own fixed rate, zero or more times a frame.
        Time.deltaTime = Time.fixedDeltaTime = seconds;
        Time.time += seconds;
        loads.ForEach(s => Object.Instantiate(s));
        loads.Clear();
        var coroutines = Coroutine.all.ToArray();
        foreach (var b in Live<MonoBehaviour>().Where(b => !b.started)) {
            b.started = true;
            b.Send("Start");
        }
        foreach (var b in Live<MonoBehaviour>())
            b.Send("FixedUpdate");
        foreach (var rb in Live<Rigidbody2D>())
            Move(rb, seconds);
        foreach (var b in Live<MonoBehaviour>())
            b.Send("Update");
        foreach (var c in coroutines)
            c.Step();
        Input.down.Clear();
    }

    // Empties the scene and starts the clock again.
    public static void Clear() {
        GameObject.all.ToList().ForEach(Object.Destroy);
        Coroutine.all.Clear();
        loads.Clear();
        Input.axes.Clear();
        Time.time = 0;
    }

    internal static T[] Live<T>() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

    // Moves the body, and tells its components of each collider it comes to touch.
    static void Move(Rigidbody2D rb, float seconds) {
        Transform t = rb.transform;
        t.position += rb.velocity * seconds;
        if (rb.GetComponent<Collider2D>() == null)
            return;
        foreach (var other in Live<Collider2D>().Where(o => o.gameObject != rb.gameObject)) {
            Vector3 d = other.transform.position - t.position, size = (other.transform.localScale + t.localScale) / 2;
            if (other == null || Math.Abs(d.x) >= size.x || Math.Abs(d.y) >= size.y)
                rb.touching.Remove(other);
            else if (rb.touching.Add(other))
                foreach (var b in rb.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    if (other.isTrigger)
                        b.Send("OnTriggerEnter2D", other);
                    else
                        b.Send("OnCollisionEnter2D", new Collision2D { collider = other });
        }
    }
}

public static class Resources {
    static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
    public static void Register(string name, Func<GameObject> build) => prefabs[name] = build;
    public static Object Load(string name) => new Prefab { name = name, build = prefabs[name] };
}

public static class Time {
    public static float time, deltaTime, fixedDeltaTime = 0.02f;
}

public enum KeyCode { LeftArrow, RightArrow }

public static class Input {
    internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
    internal static Dictionary<string, float> axes = new Dictionary<string, float>();
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static float GetAxis(string axis) => axes.GetValueOrDefault(axis);
    // Down for the next frame.
    public static void Press(KeyCode key) => down.Add(key);
    // Held until changed.
    public static void SetAxis(string axis, float value) => axes[axis] = value;
}

public static class Random {
    static System.Random random = new System.Random();
    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public static class Mathf {
    public static float Sin(float f) => MathF.Sin(f);
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
}

public record struct Vector3(float x, float y, float z) {
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
        Vector3 d = target - current;
        return d.magnitude <= maxDistanceDelta ? target : current + d / d.magnitude * maxDistanceDelta;
    }
}

// Holds a rotation as Euler angles in degrees.
public record struct Quaternion(Vector3 eulerAngles) {
    public static Quaternion identity => default;
}

public record struct Color(float r, float g, float b, float a) {
    public static Color clear => new Color(0, 0, 0, 0);
    public static Color white => new Color(1, 1, 1, 1);
    public static Color black => new Color(0, 0, 0, 1);
    public static Color red => new Color(1, 0, 0, 1);

    public static Color Lerp(Color a, Color b, float t) {
        t = Mathf.Clamp(t, 0, 1);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
