// Stand-in for the Unity engine: not the engine, only the members the scripts call, plus Engine,
// which runs the frames (lifecycle, Invoke, coroutines, plain sphere physics) and feeds the input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static int frame;
        internal static Vector3 mouse;
        internal static bool held;
        internal static int downFrame = -1, upFrame = -1, keyFrame = -1;
        internal static KeyCode key;
        static List<Task> tasks = new List<Task>();
        static List<GameObject> dying = new List<GameObject>();
        static HashSet<(Rigidbody, Rigidbody)> touching = new HashSet<(Rigidbody, Rigidbody)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class Task
        {
            public Component owner;
            public string name;
            public IEnumerator routine;
            public int due;
        }

        public static void Reset()
        {
            objects.Clear();
            tasks.Clear();
            dying.Clear();
            touching.Clear();
            frame = 0;
            held = false;
            downFrame = upFrame = keyFrame = -1;
        }

        /// <summary>Lets the given seconds of game time pass, a frame of Time.fixedDeltaTime at a time.</summary>
        public static void Run(float seconds)
        {
            for (int n = Frames(seconds, 0); n > 0; n--) Frame();
        }

        /// <summary>Moves the mouse to a screen point and holds or releases button 0 there.</summary>
        public static void Mouse(float x, float y, bool down)
        {
            mouse = new Vector3(x, y, 0);
            if (down != held)
            {
                if (down) downFrame = frame + 1; else upFrame = frame + 1;
            }
            held = down;
        }

        public static void Key(KeyCode k)
        {
            key = k;
            keyFrame = frame + 1;
        }

        /// <summary>
        /// Each step runs FixedUpdate, the physics and Update exactly once, and runs a new
        /// behaviour's Awake and Start together on the next step. Unity, by contrast, can run
        /// FixedUpdate zero or several times per frame and calls Awake when an object is created.
        /// </summary>
        static void Frame()
        {
            Flush();
            frame++;
            var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in live.Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (var b in live.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in live) Call(b, "FixedUpdate");
            Physics();
            foreach (var b in live) Call(b, "Update");
            // Coroutines and Invokes here keep running while their object is inactive, unlike
            // Unity, which stops coroutines when the GameObject is deactivated.
            foreach (var t in tasks.Where(t => t.due <= frame).ToList())
            {
                if (!tasks.Contains(t)) continue;
                if (t.routine == null)
                {
                    tasks.Remove(t);
                    Call(t.owner, t.name);
                }
                else Step(t);
            }
            Flush();
        }

        /// <summary>Destroys take effect at the end of a frame; those the host asked for between frames before the next.</summary>
        static void Flush()
        {
            foreach (var g in dying.ToList()) Remove(g);
            dying.Clear();
        }

        /// <summary>
        /// Every active Rigidbody counts as a sphere as wide as its localScale.x, even without a
        /// Collider and even when both bodies are kinematic, and contact never changes velocities.
        /// In Unity, contacts need colliders and a non-kinematic body, and the physics resolves
        /// them.
        /// </summary>
        static void Physics()
        {
            float dt = Time.fixedDeltaTime;
            var bodies = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
            foreach (var r in bodies.Where(r => !r.isKinematic))
            {
                r.transform.position = r.transform.position + r.velocity * dt;
                r.velocity = r.velocity * (1 - r.drag * dt);
            }
            var now = new HashSet<(Rigidbody, Rigidbody)>();
            for (int i = 0; i < bodies.Count; i++)
            {
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    Rigidbody a = bodies[i], b = bodies[j];
                    Vector3 d = a.transform.position - b.transform.position;
                    if (d.magnitude >= (a.transform.localScale.x + b.transform.localScale.x) / 2) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    Hit(a, b, d.normalized);
                    Hit(b, a, d.normalized * -1);
                }
            }
            touching = now;
        }

        static void Hit(Rigidbody self, Rigidbody other, Vector3 normal)
        {
            var c = new Collision { gameObject = other.gameObject, contacts = new[] { new ContactPoint { normal = normal } } };
            foreach (var b in self.gameObject.components.OfType<MonoBehaviour>()) Call(b, "OnCollisionEnter", c);
        }

        static void Call(Component target, string name, params object[] args) => Find(target, name)?.Invoke(target, args);

        internal static void Start(Component owner, string name, IEnumerator routine)
        {
            var t = new Task { owner = owner, name = name, routine = routine };
            tasks.Add(t);
            Step(t);
        }

        static void Step(Task t)
        {
            if (!t.routine.MoveNext())
            {
                tasks.Remove(t);
                return;
            }
            t.due = frame + Frames((t.routine.Current as WaitForSeconds)?.seconds ?? 0, 1);
        }

        static int Frames(float seconds, int least) => Math.Max(least, (int)Math.Round(seconds / Time.fixedDeltaTime));

        internal static void Invoke(Component owner, string name, float delay) => tasks.Add(new Task { owner = owner, name = name, due = frame + Frames(delay, 1) });

        internal static void Stop(Component owner, string name, bool routines) => tasks.RemoveAll(t => t.owner == owner && t.name == name && (t.routine != null) == routines);

        internal static void Destroy(GameObject g) => dying.Add(g);

        static void Remove(GameObject g)
        {
            foreach (var child in g.transform.children.ToList()) Remove(child.gameObject);
            g.transform.parent?.children.Remove(g.transform);
            objects.Remove(g);
            tasks.RemoveAll(t => t.owner.gameObject == g);
        }

        /// <summary>A method by name, private ones too, as Unity finds its messages.</summary>
        internal static MethodInfo Find(Component owner, string name)
        {
            var key = (owner.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                methods[key] = m = owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return m;
        }
    }

    public class Object
    {
        public string name;

        public static void Destroy(Object obj)
        {
            // A component passed here is ignored, unlike Unity, which removes it.
            if (obj is GameObject g) Engine.Destroy(g);
        }

        /// <summary>
        /// The copy's behaviours wake on the next frame, unlike Unity, which calls Awake during
        /// Instantiate for an active object.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.Copy(null);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        /// <summary>
        /// Any string is accepted as a tag, unlike Unity, which rejects tags that are not defined.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike in Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        internal GameObject Copy(Transform parent)
        {
            var g = (GameObject)MemberwiseClone();
            g.components = components.Select(c => c.Copy(g)).ToList();
            g.transform = g.GetComponent<Transform>();
            g.transform.children = new List<Transform>();
            g.transform.SetParent(parent);
            Engine.objects.Add(g);
            foreach (var child in transform.children) child.gameObject.Copy(g.transform);
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Copy(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position and rotation are plain world values that do not follow the parent, unlike
        /// Unity, where moving a parent moves its children.
        /// </summary>
        public Vector3 position, eulerAngles;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal override Component Copy(GameObject owner)
        {
            var b = (MonoBehaviour)base.Copy(owner);
            b.awoken = b.started = false;
            return b;
        }

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);

        public void CancelInvoke(string methodName) => Engine.Stop(this, methodName, false);

        public void StartCoroutine(string methodName) => Engine.Start(this, methodName, (IEnumerator)Engine.Find(this, methodName).Invoke(this, null));

        public void StartCoroutine(IEnumerator routine) => Engine.Start(this, null, routine);

        public void StopCoroutine(string methodName) => Engine.Stop(this, methodName, true);
    }

    public class Rigidbody : Component
    {
        Vector3 v;
        public bool isKinematic;
        public float mass = 1, drag;

        public Vector3 velocity
        {
            get { return isKinematic ? Vector3.zero : v; }
            set { v = value; }
        }

        public void AddForce(Vector3 force) => v = v + force * (Time.fixedDeltaTime / mass);
    }

    public class Camera : Component
    {
        /// <summary>
        /// Throws when no object is tagged MainCamera, unlike Unity, which returns null.
        /// </summary>
        public static Camera main => Engine.objects.First(o => o.CompareTag("MainCamera")).GetComponent<Camera>();

        /// <summary>Orthographic: 100 screen pixels to a world unit.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3(p.x, p.y, 0) * 0.01f;
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class MeshRenderer : Component
    {
        Material own;

        public Material material => own ?? (own = new Material());
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public struct Vector2
    {
        public float x, y;
        public static readonly Vector2 down = new Vector2(0, -1);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float SignedAngle(Vector2 from, Vector2 to) => (float)(Math.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * 180 / Math.PI);
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized
        {
            get { float m = magnitude; return m > 1e-5f ? this * (1 / m) : zero; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);

        public static Vector3 Reflect(Vector3 v, Vector3 n) => v - n * (2 * (v.x * n.x + v.y * n.y + v.z * n.z));

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Color
    {
        public float r, g, b, a;
        public static readonly Color red = new Color(1, 0, 0, 1);
        public static readonly Color white = new Color(1, 1, 1, 1);

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);

        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>min inclusive, max exclusive; min when max &lt;= min.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 here, while Unity lets scripts set it.
        /// </summary>
        public static readonly float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode
    {
        Q, L
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mouse;

        public static bool GetMouseButtonDown(int button) => Engine.downFrame == Engine.frame;

        /// <summary>
        /// The button argument is ignored here, so every query reads a single button, unlike Unity,
        /// which tracks each button separately.
        /// </summary>
        public static bool GetMouseButton(int button) => Engine.held;

        public static bool GetMouseButtonUp(int button) => Engine.upFrame == Engine.frame;

        public static bool GetKeyDown(KeyCode k) => Engine.key == k && Engine.keyFrame == Engine.frame;
    }

    /// <summary>Kept in PlayerPrefs.txt in the working folder, so progress outlives a restart.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ?? (values = File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>());

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

        /// <summary>
        /// Rewrites the whole file on every call, whereas Unity writes prefs to disk on Save or at
        /// quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, int>();
            File.WriteAllText(file, "");
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }
}
