// Stand-in for the Unity engine (UnityEngine), which cannot be had here. A small engine that really
// runs the game's MonoBehaviours: a host program builds the scene, sets the input and calls
// Engine.Frame once a frame. Only what the game's scripts call, and what the host needs to drive them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static GameObject Instantiate(GameObject original) => original.Clone(null);

        /// <summary>
        /// Destroyed at the end of the frame in which its time, counted in game time, has come.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        /// <summary>
        /// Makes an object in the scene, or, with prefab set, a prefab outside it, which is never
        /// updated, found or collided, only cloned.
        /// </summary>
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (!prefab) Engine.scene.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (!value && activeInHierarchy) Disable();
            activeSelf = value;
        }

        internal void Disable()
        {
            SendMessage("OnDisable");
            foreach (var child in transform.children.Where(c => c.gameObject.activeSelf).ToList()) child.gameObject.Disable();
        }

        /// <summary>
        /// Calls the method of that name, private ones too, on every component that has it.
        /// </summary>
        public void SendMessage(string method, object value = null)
        {
            foreach (var component in components.ToList()) Engine.Call(component, method, value);
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            foreach (var component in components.Skip(1)) copy.components.Add(component.Copy(copy));
            foreach (var child in transform.children.ToList()) child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        private Vector3 localPosition;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// World position: the parent's position plus this one's offset from it.
        /// </summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>
        /// A new parent keeps the world position, as in the engine.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the body at once up to its first yield; the rest runs in later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(new Engine.Routine { owner = this, body = routine });

        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.body == routine);

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this && !r.invoke);

        public void Invoke(string methodName, float time) => Engine.Run(new Engine.Routine { owner = this, body = Later(methodName, time), invoke = true });

        private IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The engine's frame loop, which the host calls one frame at a time.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every object of the loaded scene, children and inactive ones included.
        /// </summary>
        public static readonly List<GameObject> scene = new List<GameObject>();

        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(GameObject obj, float time)> destroys = new List<(GameObject, float)>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float due;
            public bool invoke;
        }

        internal static void Run(Routine routine)
        {
            if (Advance(routine)) routines.Add(routine);
        }

        private static bool Advance(Routine routine)
        {
            if (!routine.body.MoveNext()) return false;
            routine.due = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
            return true;
        }

        private static IEnumerable<Component> Active() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();

        /// <summary>
        /// Calls the component's method of that name, private ones too, if it has one.
        /// </summary>
        internal static void Call(Component component, string method, object value = null) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, value == null ? null : new[] { value });

        /// <summary>
        /// One frame of the given length: Start, Update, coroutines and timers, triggers, then the
        /// destroys and the scene load that are due.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            var behaviours = Active().OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy)) Call(behaviour, "Update");

            foreach (var routine in routines.ToList())
            {
                if (routine.owner.gameObject.destroyed) routines.Remove(routine);
                else if (routine.due <= Time.time && routines.Contains(routine) && !Advance(routine)) routines.Remove(routine);
            }

            Collide();

            foreach (var destroy in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(destroy);
                Kill(destroy.obj);
            }
            Input.Clear();

            var next = SceneManagement.SceneManager.pending;
            if (next != null) Load(next);
        }

        /// <summary>
        /// Two colliders that start to overlap send OnTriggerEnter2D to every component of both.
        /// </summary>
        private static void Collide()
        {
            var colliders = Active().OfType<Collider2D>().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    var d = a.transform.position - b.transform.position;
                    float reach = a.radius + b.radius;
                    if (d.x * d.x + d.y * d.y >= reach * reach) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    a.gameObject.SendMessage("OnTriggerEnter2D", b);
                    b.gameObject.SendMessage("OnTriggerEnter2D", a);
                }
            touching = now;
        }

        private static void Kill(GameObject obj)
        {
            if (obj.destroyed) return;
            if (obj.activeInHierarchy) obj.Disable();
            obj.transform.parent = null;
            Forget(obj);
        }

        private static void Forget(GameObject obj)
        {
            obj.destroyed = true;
            scene.Remove(obj);
            obj.transform.children.ForEach(c => Forget(c.gameObject));
        }

        /// <summary>
        /// Destroys the scene and builds the one registered under that name; an unknown name gives
        /// an empty scene.
        /// </summary>
        public static void Load(string sceneName)
        {
            foreach (var obj in scene.Where(g => g.transform.parent == null).ToList()) Kill(obj);
            routines.Clear();
            destroys.Clear();
            touching.Clear();
            SceneManagement.SceneManager.pending = null;
            SceneManagement.SceneManager.loaded = sceneName;
            if (SceneManagement.SceneManager.scenes.TryGetValue(sceneName, out var build)) build();
        }
    }

    public static class Time
    {
        public static float timeScale = 1;

        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float unscaledTime { get; internal set; }
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>
    /// The host sets the input for the next frame; it is cleared after it, but the mouse position.
    /// </summary>
    public static class Input
    {
        public static bool mouseDown, mouseUp, escapeUp;
        public static Vector3 mousePosition;
        public static int touchCount;
        public static TouchPhase touchPhase;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Escape && escapeUp;

        public static Touch GetTouch(int index) => new Touch { phase = touchPhase };

        internal static void Clear()
        {
            mouseDown = mouseUp = escapeUp = false;
            touchCount = 0;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;

        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public override bool Equals(object other) => other is Vector2 v && v == this;

        public override int GetHashCode() => (x, y).GetHashCode();

        public override string ToString() => $"({x},{y})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = target - current;
            float length = MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return length <= maxDistanceDelta ? target : current + d * (maxDistanceDelta / length);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>
        /// From min up to, and not including, max.
        /// </summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public static class Debug
    {
        /// <summary>
        /// To the program's trace, as the engine writes it to its log and not to the screen.
        /// </summary>
        public static void Log(object message) => System.Diagnostics.Trace.WriteLine(message);
    }

    public class TextMesh : Component
    {
        public string text;
    }

    /// <summary>
    /// Remembers what it played last (null for the default clip) and how often it played.
    /// </summary>
    public class Animation : Component
    {
        public string played;
        public int plays;

        public void Play() => Play(null);

        public void Play(string animation)
        {
            played = animation;
            plays++;
        }
    }

    public class Animator : Component
    {
        public string trigger;

        public void SetTrigger(string name) => trigger = name;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>
    /// Plays its clip for the clip's length in real time, whatever the timeScale; counts its plays.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public int plays;
        private float startedAt;

        public bool isPlaying => plays > 0 && clip != null && Time.unscaledTime - startedAt < clip.length;

        public float time
        {
            get => isPlaying ? Time.unscaledTime - startedAt : 0;
            set
            {
                if (isPlaying) startedAt = Time.unscaledTime - value;
            }
        }

        public void Play()
        {
            startedAt = Time.unscaledTime;
            plays++;
        }
    }

    public class Collider2D : Component
    {
        public float radius = .5f;
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// Values kept in a file, read back on first use, so they survive a restart of the program.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string file = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = null;
            }
        }

        private static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// What builds each scene, registered by the host under the scene's name.
        /// </summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static string loaded { get; internal set; }

        internal static string pending;

        /// <summary>
        /// The scene is loaded at the end of the frame.
        /// </summary>
        public static void LoadSceneAsync(string sceneName) => pending = sceneName;
    }
}
