// Stand-in for the Unity engine, the host program that the game runs in; the engine itself is not
// rebuilt. It holds only the members that the game calls, and runs plain frames of 1/64 s: a
// behaviour's Start once before its first Update, Update every frame, then the Invokes that are due,
// all on scaled time. Engine.Run and Engine.Reset are the host's calls. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = (object)a == null || a.destroyed;
            bool bGone = (object)b == null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return this == other as Object; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object FindObjectOfType(Type type)
        {
            return GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components).FirstOrDefault(type.IsInstanceOfType);
        }

        /// <summary>A copy of the game object with copies of its components.</summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            // Unlike Unity, which copies the whole hierarchy, only the object's own components are
            // copied here: children are not, and the clone gets a new default Transform with no
            // parent. A behaviour that has already started keeps its started flag in the copy, so
            // the copy never gets Start.
            GameObject copy = new GameObject(source.name + "(Clone)") { tag = source.tag, active = source.active };
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        /// <summary>Destroys a game object with its components and children.</summary>
        public static void Destroy(Object obj)
        {
            // Unlike Unity, destruction here is immediate rather than at the end of the frame, and
            // OnDestroy is not called. Passing a component instead of a game object throws an
            // InvalidCastException.
            GameObject go = (GameObject)obj;
            foreach (Transform child in go.transform.children.ToList())
                Destroy(child.gameObject);
            go.transform.parent = null;
            foreach (Component c in go.components)
                c.destroyed = true;
            go.destroyed = true;
            GameObject.all.Remove(go);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>This object's components of the type, then those of its children, depth first.</summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return transform.Hierarchy().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Call { target = this, method = methodName, due = Time.time + time }); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(c => ReferenceEquals(c.target, this) && c.method == methodName); }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public Light light { get { return GetComponent<Light>(); } }

        public void SetActive(bool value) { active = value; }
        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>Calls the method of that name on every behaviour of an active object, with the value where it takes one.</summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
                return;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, Engine.Methods);
                if (method != null)
                    method.Invoke(behaviour, Engine.Methods, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
            }
        }

        public static GameObject Find(string name) { return all.FirstOrDefault(go => go.name == name && go.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(go => go.tag == tag && go.activeInHierarchy).ToArray(); }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if ((object)parentTransform != null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if ((object)value != null)
                    value.children.Add(this);
            }
        }

        internal IEnumerable<Transform> Hierarchy() { return new[] { this }.Concat(children.SelectMany(c => c.Hierarchy())); }
    }

    /// <summary>The host's calls: run the engine's frames, and empty the scene for a new start.</summary>
    public static class Engine
    {
        public const float frameTime = 1f / 64;
        internal const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions;
        internal static readonly List<Call> invokes = new List<Call>();

        internal class Call
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        public static void Run(float seconds)
        {
            for (int frame = (int)Math.Round(seconds / frameTime); frame > 0; frame--)
            {
                // The list is taken once per frame and filtered only for destroyed behaviours, so
                // one deactivated earlier in the frame still gets its Update, which Unity would
                // skip.
                List<MonoBehaviour> behaviours = GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
                foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }

                Time.deltaTime = frameTime * Time.timeScale;
                Time.time += Time.deltaTime;
                foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.destroyed))
                    Send(behaviour, "Update");

                Call next;
                while (Time.timeScale > 0 && (next = invokes.Where(c => c.due <= Time.time).OrderBy(c => c.due).FirstOrDefault()) != null)
                {
                    invokes.Remove(next);
                    if (!next.target.destroyed)
                        Send(next.target, next.method);
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToList())
                Object.Destroy(go);
            invokes.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Application.quitRequested = false;
        }

        private static void Send(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, Methods, null, Type.EmptyTypes, null);
            if (method != null)
                method.Invoke(behaviour, Methods, null, null, null);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color yellow { get { return new Color(1, 1, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static bool showCursor = true;
        public static int width, height;
        public static bool fullScreen;

        /// <summary>Four 16:9 display modes; the last is the desktop's.</summary>
        public static readonly Resolution[] resolutions =
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 },
        };

        public static Resolution currentResolution { get { return resolutions[resolutions.Length - 1]; } }

        /// <summary>
        /// The size takes effect at once here; Unity applies a resolution change when the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    /// <summary>Kept in a plain text file, a key and its value a line, that the host names with Load.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private static string file;

        /// <summary>Reads the preferences saved in the file; null keeps them in memory only, starting empty.</summary>
        public static void Load(string path)
        {
            values.Clear();
            file = path;
            if (path != null && File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                    values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
            }
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key) { return HasKey(key) ? int.Parse(values[key], CultureInfo.InvariantCulture) : 0; }
        public static float GetFloat(string key) { return HasKey(key) ? float.Parse(values[key], CultureInfo.InvariantCulture) : 0; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        private static void Set(string key, string value)
        {
            values[key] = value;
            // Each set rewrites the whole file at once, where Unity keeps changes in memory until
            // Save or quit.
            if (file != null)
                File.WriteAllLines(file, values.Select(pair => pair.Key + "\t" + pair.Value));
        }
    }

    public static class Application
    {
        public static int targetFrameRate;

        /// <summary>The host's scene builder, handed the name of each scene that the game loads.</summary>
        public static Action<string> sceneLoader;

        /// <summary>Set by Quit for the host to stop; the process goes on.</summary>
        public static bool quitRequested;

        /// <summary>
        /// The scene is built synchronously inside this call, while Unity completes the load later
        /// rather than during the call.
        /// </summary>
        public static void LoadLevelAdditive(string name) { sceneLoader(name); }
        public static void Quit() { quitRequested = true; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public class Camera : Component
    {
        public float aspect;
        public float fieldOfView = 60;

        /// <summary>The camera of the object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault();
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
    }

    public enum LightShadows { None, Hard }

    public class Light : Component
    {
        public LightShadows shadows;
    }

    public class Animation : Component
    {
        private string playing;

        public void Play(string animation) { playing = animation; }
        /// <summary>
        /// Stays true until another Play, unlike Unity, where it turns false once the clip
        /// finishes.
        /// </summary>
        public bool IsPlaying(string animation) { return playing == animation; }
    }

    public class Texture : Object
    {
    }

    public class MovieTexture : Texture
    {
        public bool isPlaying;

        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where a movie that does not loop stops at
        /// its end.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
