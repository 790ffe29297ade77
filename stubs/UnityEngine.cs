// Stand-in for the Unity engine (UnityEngine): not the engine, only the parts that the game's scripts call, enough
// for them to run here as Unity runs them. No renderer and no physics simulation; a frame loop the host calls.
#pragma warning disable CS0660, CS0661
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    // Unity's null: a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    /// <summary>
    /// Results come in the order objects were made; Unity promises no order.
    /// </summary>
    public static T[] FindObjectsOfType<T>() where T : Object =>
        GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

    public static void Destroy(Object obj)
    {
        // Destruction happens at once and OnDestroy is never sent; Unity destroys at the end of
        // the frame and calls OnDestroy. A destroyed component only gets its flag and stays in its
        // object's list.
        if (obj is GameObject gameObject) gameObject.Destroy();
        else obj.destroyed = true;
    }

    public static void DontDestroyOnLoad(Object target) => (target is Component c ? c.gameObject : (GameObject)target).kept = true;

    // Clones the tree as a prefab instance: serialized fields copied, references inside the tree to their clones.
    public static GameObject Instantiate(GameObject original, Transform parent = null)
    {
        var map = new Dictionary<Object, Object>();
        GameObject clone = Copy(original, map);
        foreach (KeyValuePair<Object, Object> pair in map)
        {
            if (!(pair.Key is Component)) continue;
            for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
        }
        clone.name = original.name + "(Clone)";
        clone.transform.parent = parent;
        clone.SetActive(original.activeSelf);
        return clone;
    }

    private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
    {
        var clone = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = false };
        map[original] = clone;
        map[original.transform] = clone.transform;
        foreach (Component component in original.components.Skip(1))
            map[component] = clone.AddComponent(component.GetType());
        foreach (Transform child in original.transform.children)
        {
            GameObject copy = Copy(child.gameObject, map);
            copy.transform.parent = clone.transform;
            copy.activeSelf = child.gameObject.activeSelf;
        }
        return clone;
    }

    private static object Remap(object value, Dictionary<Object, Object> map)
    {
        if (value is Object obj)
            return map.TryGetValue(obj, out Object clone) ? clone : obj;
        if (value is Array array)
        {
            var copy = (Array)array.Clone();
            for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
            return copy;
        }
        if (value is IList list)
        {
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list) copy.Add(Remap(item, map));
            return copy;
        }
        return value;
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    internal bool kept;
    public string tag = "Untagged";
    public int layer;

    public GameObject(string name)
    {
        this.name = name;
        all.Add(this);
        AddComponent<Transform>();
    }

    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public Transform transform => (Transform)components[0];

    /// <summary>
    /// The name is matched whole, so a path such as "GameOver/Coins" finds nothing here; Unity's
    /// Find walks a path with slashes.
    /// </summary>
    public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        if (component is MonoBehaviour behaviour && activeInHierarchy && !Engine.loading) Engine.Wake(behaviour);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() =>
        components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

    public void SendMessage(string methodName, object value)
    {
        // A method that no script on the object has is skipped silently; Unity's SendMessage,
        // which requires a receiver by default, logs an error then.
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray()) Engine.Send(behaviour, methodName, value);
    }

    public void SetActive(bool value)
    {
        if (activeSelf == value) return;
        bool wasActive = activeInHierarchy;
        activeSelf = value;
        if (value) Engine.Activate(this);
        else if (wasActive) Engine.Deactivate(this);
    }

    internal void Destroy()
    {
        if (destroyed) return;
        if (activeInHierarchy) Engine.Deactivate(this);
        transform.parent?.children.Remove(transform);
        Forget();
    }

    private void Forget()
    {
        destroyed = true;
        all.Remove(this);
        foreach (Component component in components) component.destroyed = true;
        foreach (Transform child in transform.children) child.gameObject.Forget();
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(routine);
    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    public static void print(object message) => Debug.Log(message);
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    private Transform parentTransform;
    internal readonly List<Transform> children = new List<Transform>();

    // Setting the parent keeps the local position, rotation and scale.
    public Transform parent
    {
        get => parentTransform;
        // Unity's parent setter keeps the world position, rotation and scale and changes the local
        // ones; this one does the reverse, so an object moves with its new parent.
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position
    {
        // Parents' scale is left out; in Unity the local position is also scaled by the parent's
        // scale.
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward
    {
        get => rotation * Vector3.forward;
        set { if (value.magnitude > 1e-5f) rotation = Quaternion.LookRotation(value); }
    }

    public Vector3 right => rotation * new Vector3(1, 0, 0);
    public Transform GetChild(int index) => children[index];
    public void LookAt(Transform target) => forward = target.position - position;
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    // Facing along the direction, its up kept to the world's up: a turn about y, then a tilt about x.
    public static Quaternion LookRotation(Vector3 forward)
    {
        float yaw = (float)Math.Atan2(forward.x, forward.z) / 2;
        float pitch = (float)Math.Atan2(-forward.y, Math.Sqrt(forward.x * forward.x + forward.z * forward.z)) / 2;
        return new Quaternion(0, (float)Math.Sin(yaw), 0, (float)Math.Cos(yaw)) * new Quaternion((float)Math.Sin(pitch), 0, 0, (float)Math.Cos(pitch));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var axis = new Vector3(q.x, q.y, q.z);
        Vector3 t = 2 * Vector3.Cross(axis, v);
        return v + q.w * t + Vector3.Cross(axis, t);
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color yellow => new Color(1, 0.92f, 0.016f);
}

public static class Mathf
{
    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
}

public static class Random
{
    private static System.Random random = new System.Random(0);
    /// <summary>
    /// A seed gives a repeatable run here, but not the numbers Unity's own generator gives for that
    /// seed.
    /// </summary>
    public static void InitState(int seed) => random = new System.Random(seed);
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;
}

public static class Time
{
    public static int frameCount { get; internal set; }
    public static float fixedDeltaTime => 0.02f;
    /// <summary>
    /// Every frame is one 0.02 s step with one FixedUpdate and one Update; in Unity, Time.time
    /// follows real frame time and FixedUpdate can run several times or not at all in a frame.
    /// </summary>
    public static float time => frameCount * fixedDeltaTime;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

// Kept in memory; a test starts afresh with DeleteAll.
public static class PlayerPrefs
{
    /// <summary>
    /// Unity writes PlayerPrefs to disk, keeping them between runs; here they end with the process.
    /// </summary>
    private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object value) ? (int)value : defaultValue;
    public static void SetInt(string key, int value) => values[key] = value;
    public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object value) ? (string)value : defaultValue;
    public static void SetString(string key, string value) => values[key] = value;
    public static void DeleteAll() => values.Clear();
}

public static class Resources
{
    // What the host put under each folder of Resources.
    public static readonly Dictionary<string, Object[]> folders = new Dictionary<string, Object[]>();
    public static Object[] LoadAll(string path) => folders.TryGetValue(path, out Object[] assets) ? assets : new Object[0];
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
}

public class TextAsset : Object { }
public class AudioClip : Object { }
public class Material : Object { public Color color; }
public class SkinnedMeshRenderer : Component { public Material material; }
public class Rigidbody : Component { public bool useGravity = true, isKinematic; }

public class Camera : Behaviour
{
    public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
}

public class Animator : Behaviour
{
    /// <summary>
    /// Only the parameters are kept; no controller or clip runs, unlike Unity's Animator.
    /// </summary>
    private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
    public void SetFloat(string name, float value) => parameters[name] = value;
    public void SetBool(string name, bool value) => parameters[name] = value;
    public void SetTrigger(string name) => parameters[name] = true;
    public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public void Play() => PlayOneShot(clip);
    /// <summary>
    /// Logs the clip's name in place of playing it.
    /// </summary>
    public void PlayOneShot(AudioClip clip) => Debug.Log($"[sound] {name}: {clip.name}");
}

public static class Gizmos
{
    public static Color color;
    public static void DrawRay(Vector3 from, Vector3 direction) { }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public class Collider : Component { public bool isTrigger; }

// Axis-aligned at its transform's position.
public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    internal Vector3 min => transform.position + center - size * 0.5f;
    internal Vector3 max => transform.position + center + size * 0.5f;
}

public struct Ray
{
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
}

public struct RaycastHit
{
    public Collider collider;
    public float distance;
}

public static class Physics
{
    // The nearest box on the mask's layers that the ray meets within maxDistance.
    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
    {
        hit = default;
        // Only BoxColliders are tested, as axis-aligned boxes that ignore their object's rotation
        // and scale; in Unity a box turns and scales with its transform, and other collider shapes
        // are hit too.
        foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
        {
            if ((layerMask & 1 << box.gameObject.layer) == 0) continue;
            // A ray that starts inside a box hits it at distance 0 here; Unity's Raycast does not
            // report colliders the ray starts inside.
            float near = 0, far = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                if (Math.Abs(direction) < 1e-6f)
                {
                    if (origin < box.min[axis] || origin > box.max[axis]) far = -1;
                    continue;
                }
                float t1 = (box.min[axis] - origin) / direction, t2 = (box.max[axis] - origin) / direction;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near <= far && (hit.collider == null || near < hit.distance))
                hit = new RaycastHit { collider = box, distance = near };
        }
        return hit.collider != null;
    }

    internal static bool Overlap(BoxCollider a, BoxCollider b)
    {
        for (int axis = 0; axis < 3; axis++)
            if (a.min[axis] >= b.max[axis] || b.min[axis] >= a.max[axis]) return false;
        return true;
    }
}

// The stand-in's frame loop, which the host calls in place of Unity's player loop: fixed steps of 0.02 s.
public static class Engine
{
    private class Routine { public MonoBehaviour owner; public IEnumerator routine; public float wake; }

    internal static bool loading;
    internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
    private static readonly List<Routine> routines = new List<Routine>();
    private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    private static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

    public static void Run(float seconds, Func<bool> until = null)
    {
        for (float end = Time.time + seconds; Time.time < end && !(until?.Invoke() ?? false);) Step();
    }

    public static void Step()
    {
        MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
        foreach (MonoBehaviour behaviour in behaviours)
            if (!behaviour.started && Alive(behaviour))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
        foreach (MonoBehaviour behaviour in behaviours) if (Alive(behaviour)) Send(behaviour, "FixedUpdate");
        Triggers();
        // No LateUpdate is sent; Unity calls it after every Update.
        foreach (MonoBehaviour behaviour in behaviours) if (Alive(behaviour)) Send(behaviour, "Update");

        Time.frameCount++;
        foreach ((MonoBehaviour owner, string method, float time) call in invokes.Where(i => i.time <= Time.time + 0.001f).ToArray())
        {
            invokes.Remove(call);
            Send(call.owner, call.method);
        }
        foreach (Routine routine in routines.Where(r => Time.time >= r.wake - 0.001f).ToArray()) Advance(routine);
        if (SceneManager.pending >= 0) LoadScene();
    }

    private static bool Alive(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

    // When a pair with a trigger in it starts to overlap, both objects get OnTriggerEnter.
    private static void Triggers()
    {
        BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>();
        var now = new HashSet<(BoxCollider, BoxCollider)>();
        for (int i = 0; i < boxes.Length; i++)
            for (int j = i + 1; j < boxes.Length; j++)
            {
                BoxCollider a = boxes[i], b = boxes[j];
                // Any overlapping pair with a trigger counts, with no Rigidbody needed, and only
                // OnTriggerEnter is sent; Unity needs a Rigidbody or its own CharacterController
                // on one side, and also sends OnTriggerStay and OnTriggerExit.
                if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Physics.Overlap(a, b)) continue;
                now.Add((a, b));
                if (touching.Contains((a, b))) continue;
                a.gameObject.SendMessage("OnTriggerEnter", b);
                b.gameObject.SendMessage("OnTriggerEnter", a);
            }
        touching = now;
    }

    private static void LoadScene()
    {
        int index = SceneManager.pending;
        SceneManager.pending = -1;
        foreach (GameObject root in GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToArray()) root.Destroy();
        int first = GameObject.all.Count;
        loading = true;
        SceneManager.build(index);
        loading = false;
        foreach (GameObject root in GameObject.all.Skip(first).Where(g => g.transform.parent == null).ToArray()) Activate(root);
    }

    internal static void Send(MonoBehaviour behaviour, string method, object argument = null)
    {
        if (behaviour.destroyed) return;
        Type type = behaviour.GetType();
        if (!methods.TryGetValue((type, method), out MethodInfo info))
            methods[(type, method)] = info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // An exception from a script passes up through Step and ends the run; Unity logs it and
        // goes on with the other scripts.
        info?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, info.GetParameters().Length == 0 ? null : new[] { argument }, null);
    }

    internal static void Wake(MonoBehaviour behaviour)
    {
        if (!behaviour.awoken)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }
        if (behaviour.enabled) Send(behaviour, "OnEnable");
    }

    internal static void Activate(GameObject gameObject)
    {
        if (!gameObject.activeInHierarchy) return;
        foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray()) Wake(behaviour);
        foreach (Transform child in gameObject.transform.children.ToArray()) Activate(child.gameObject);
    }

    internal static void Deactivate(GameObject gameObject)
    {
        foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
            if (behaviour.awoken && behaviour.enabled) Send(behaviour, "OnDisable");
        foreach (Transform child in gameObject.transform.children.ToArray())
            if (child.gameObject.activeSelf) Deactivate(child.gameObject);
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) => Advance(new Routine { owner = owner, routine = routine });
    internal static void StopCoroutine(IEnumerator routine) => routines.RemoveAll(r => r.routine == routine);

    // Runs the routine to its next yield; a WaitForSeconds sets when it goes on, anything else the next frame.
    private static void Advance(Routine routine)
    {
        routines.Remove(routine);
        if (routine.owner.destroyed || !routine.routine.MoveNext()) return;
        routine.wake = Time.time + (routine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        routines.Add(routine);
    }
}
