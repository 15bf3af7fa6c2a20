// Stand-in for the Unity engine: only what the game's scripts and the example call. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;
public class Object {
    public virtual string name { get; set; }
    /// <summary>
    /// Only a GameObject can be copied here: a component fails the cast, whereas Unity copies the
    /// component's object and returns the matching component.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object => (T)(Object)((GameObject)(Object)original).Copy(null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
        T copy = Instantiate(original);
        Transform t = ((GameObject)(Object)copy).transform;
        t.position = position;
        t.rotation = rotation;
        return copy;
    }
    /// <summary>
    /// Only GameObjects can be removed here, since the frame casts to GameObject, while Unity's
    /// Destroy also removes a single component.
    /// </summary>
    public static void Destroy(Object obj, float t = 0) {
        if (obj != null) Engine.doomed.Add((obj, Time.time + t));
    }
}

public class GameObject : Object {
    internal List<Component> components = new();
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf { get; private set; } = true;
    public Transform transform;
    internal bool live => activeSelf && (transform.parent == null || transform.parent.gameObject.live);

    public GameObject(string name) {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T AddComponent<T>() where T : Component, new() {
        T c = new T { gameObject = this };
        components.Add(c);
        return c;
    }
    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.live && o.name == name);
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.live && o.tag == tag).ToArray();

    internal GameObject Copy(Transform parent) {
        GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
        copy.transform.parent = parent;
        // Only the local position is copied; the copy starts at the identity rotation, whereas
        // Unity copies the whole transform.
        copy.transform.localPosition = transform.localPosition;
        // Components are cloned field by field, so a reference to an object inside the original
        // still points into the original, whereas Unity retargets it to the copy.
        foreach (Component c in components.Skip(1)) copy.components.Add(c.Clone(copy));
        foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform);
        return copy;
    }
    internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public bool enabled = true;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    internal Component Clone(GameObject owner) {
        Component c = (Component)MemberwiseClone();
        c.gameObject = owner;
        return c;
    }
}
public class MonoBehaviour : Component { }

// A rotation is kept as the direction it faces; a child keeps its offset from its parent
public class Transform : Component {
    internal List<Transform> children = new();
    Transform parentTransform;
    public Vector3 localPosition;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 position {
        // The parent's rotation and scale are ignored here; Unity rotates and scales the offset.
        get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
        set => localPosition = parentTransform == null ? value : value - parentTransform.position;
    }
    public Vector3 forward { get => rotation.forward; set => rotation = Quaternion.LookRotation(value); }
    public Transform parent {
        get => parentTransform;
        // The local position is kept, so the world position moves with the new parent, whereas
        // Unity's parent setter keeps the world position.
        set {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public void Rotate(float x, float y, float z) { }
}

public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static float Distance(Vector2 a, Vector2 b) => new Vector3(a.x - b.x, a.y - b.y, 0).magnitude;
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
        t = Math.Clamp(t, 0, 1);
        return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
    }
    public static Vector2 MoveTowards(Vector2 a, Vector2 b, float maxDistanceDelta) {
        float d = Distance(a, b);
        return d <= maxDistanceDelta ? b : Lerp(a, b, maxDistanceDelta / d);
    }
}

public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
}

public struct Quaternion {
    internal Vector3 forward;
    public static Quaternion identity => LookRotation(new Vector3(0, 0, 1));
    public static Quaternion LookRotation(Vector3 forward) => new Quaternion { forward = forward.normalized };
}

public struct Color { public static Color green; }
public enum KeyCode { Escape }

public static class Time { public static float deltaTime, time; }
public static class Mathf { public static float Ceil(float f) => MathF.Ceiling(f); }
public static class Random {
    static System.Random random = new();
    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + value * (max - min);
    public static float value => (float)random.NextDouble();
}
public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
}

public static class Input {
    public static HashSet<object> pressed = new();
    public static Dictionary<string, float> axes = new();
    /// <summary>
    /// True on every frame the key is in the set, whereas Unity's GetKeyDown is true only on the
    /// frame the key goes down.
    /// </summary>
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    public static bool GetButton(string buttonName) => pressed.Contains(buttonName);
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public static class Application {
    /// <summary>
    /// Sends the quit messages and saves at once but keeps the process running, unlike Unity's
    /// Quit.
    /// </summary>
    public static void Quit() {
        foreach (GameObject o in Engine.objects.ToList()) Engine.Message(o, "OnApplicationQuit");
        PlayerPrefs.Save();
    }
}

public static class PlayerPrefs {
    const string file = "PlayerPrefs.txt";
    static Dictionary<string, string> prefs;
    static Dictionary<string, string> all => prefs ??= File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new();
    public static bool HasKey(string key) => all.ContainsKey(key);
    public static string GetString(string key) => all.GetValueOrDefault(key, "");
    public static int GetInt(string key) => int.TryParse(GetString(key), out int v) ? v : 0;
    public static void SetString(string key, string value) => all[key] = value;
    public static void SetInt(string key, int value) => all[key] = value.ToString();
    public static void Save() => File.WriteAllLines(file, all.Select(p => p.Key + "=" + p.Value));
    public static void DeleteAll() => prefs = new();
}

public class AudioClip : Object { }
public class Sprite : Object { }
public class AudioSource : Component {
    public int played;
    public void PlayOneShot(AudioClip clip) => played++;
}
public class ParticleSystem : Component {
    public void Stop() { }
}
public class Projector : Component { public float orthographicSize; }

public class Rigidbody : Component {
    public Vector3 velocity;
    public void AddTorque(float x, float y, float z) { }
    public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) {
        Vector3 away = transform.position - explosionPosition;
        if (away.magnitude < explosionRadius) velocity += away.normalized * (explosionForce * (1 - away.magnitude / explosionRadius) * Time.deltaTime);
    }
}
public class Collider : Component { public bool isTrigger; }
public class SphereCollider : Collider { public float radius = 0.5f; }
public struct ContactPoint { public Vector3 normal; }
public class Collision {
    public GameObject gameObject;
    public ContactPoint[] contacts;
}
public struct RaycastHit { public Collider collider; }
public struct LayerMask {
    public static string[] names = new string[32];
    public static string LayerToName(int layer) => names[layer] ?? "";
}

public static class Physics {
    internal static List<SphereCollider> All() => Engine.objects.Where(o => o.live).SelectMany(o => o.components.OfType<SphereCollider>()).Where(c => c.enabled).ToList();
    public static Collider[] OverlapSphere(Vector3 position, float radius) => All().Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray();
    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) {
        Vector3 d = direction.normalized;
        return All().Where(c => {
            Vector3 o = c.transform.position - origin;
            float along = o.x * d.x + o.y * d.y + o.z * d.z;
            return o.magnitude > c.radius && along > 0 && along - c.radius <= maxDistance && (o - d * along).magnitude <= c.radius;
        }).Select(c => new RaycastHit { collider = c }).ToArray();
    }
}

// The engine's own part: the scene's objects and the frame that drives them
public static class Engine {
    internal static List<GameObject> objects = new();
    internal static List<(Object obj, float time)> doomed = new();
    static HashSet<Component> started = new();
    static HashSet<(Collider, Collider)> touching = new();

    public static void Clear() {
        objects.Clear();
        doomed.Clear();
        started.Clear();
        Input.pressed.Clear();
        Input.axes.Clear();
        Networking.NetworkServer.active = false;
    }

    // Takes an object out of the scene: Instantiate copies it, frames pass it by
    public static GameObject Prefab(GameObject original) {
        foreach (GameObject o in original.Tree()) objects.Remove(o);
        return original;
    }

    public static void Frame(float dt) {
        Time.deltaTime = dt;
        Time.time += dt;
        List<Component> live = objects.Where(o => o.live).SelectMany(o => o.components).Where(c => c.enabled).ToList();
        foreach (Component c in live.Where(started.Add)) Send(c, "Start");
        foreach (Component c in live) if (c.enabled && c.gameObject.live) Send(c, "Update");
        // Bodies only drift by their velocity here; Unity also applies gravity and collision
        // response.
        foreach (Rigidbody r in live.OfType<Rigidbody>()) r.transform.position += r.velocity * dt;

        List<SphereCollider> colliders = Physics.All();
        HashSet<(Collider, Collider)> now = new();
        for (int i = 0; i < colliders.Count; i++) {
            for (int j = i + 1; j < colliders.Count; j++) {
                SphereCollider a = colliders[i], b = colliders[j];
                if (a.gameObject == b.gameObject || Vector3.Distance(a.transform.position, b.transform.position) > a.radius + b.radius) continue;
                now.Add((a, b));
                bool first = !touching.Contains((a, b));
                // No Rigidbody is needed for these messages here, whereas Unity sends trigger and
                // collision messages only when one of the pair has one.
                if (a.isTrigger || b.isTrigger) {
                    if (first) Touch(a, b, "OnTriggerEnter");
                    Touch(a, b, "OnTriggerStay");
                } else if (first) {
                    Message(a.gameObject, "OnCollisionEnter", Hit(a, b));
                    Message(b.gameObject, "OnCollisionEnter", Hit(b, a));
                }
            }
        }
        touching = now;

        foreach (var d in doomed.Where(d => d.time <= Time.time + 0.0001f).ToList()) {
            doomed.Remove(d);
            GameObject o = (GameObject)d.obj;
            o.transform.parent?.children.Remove(o.transform);
            foreach (GameObject g in o.Tree()) objects.Remove(g);
        }
        Input.pressed.Clear();
    }

    static void Touch(Collider a, Collider b, string message) {
        Message(a.gameObject, message, b);
        Message(b.gameObject, message, a);
    }
    static Collision Hit(Collider self, Collider other) => new Collision {
        gameObject = other.gameObject,
        contacts = new[] { new ContactPoint { normal = (self.transform.position - other.transform.position).normalized } }
    };
    internal static void Message(GameObject o, string message, params object[] args) {
        foreach (Component c in o.components.ToList()) if (c.enabled) Send(c, message, args);
    }
    static void Send(Component c, string message, params object[] args) {
        c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}
