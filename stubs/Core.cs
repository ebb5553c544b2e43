// Stand-in for Unity: objects, components, transforms, and the engine's loop that runs one scene a frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name;

        // Clones the object with its children and components; references inside it point at the clone's own parts
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<object, object>();
            foreach (var source in Engine.objects.Where(o => o.transform.IsChildOf(original.transform)).ToList())
            {
                var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
                copies[source] = copy;
                copies[source.transform] = copy.transform;
                foreach (var component in source.components.Skip(1))
                {
                    copies[component] = copy.AddComponent(component.GetType());
                }
            }
            foreach (var (source, copy) in copies.Where(pair => pair.Key is Component))
            {
                for (var type = source.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(source);
                        field.SetValue(copy, value != null && copies.TryGetValue(value, out var own) ? own : value);
                    }
                }
            }
            var clone = (GameObject)copies[original];
            clone.transform.parent = null;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.activeSelf = true;
            return clone;
        }

        // The object and its children leave the scene at the end of the frame
        public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];

        /// <summary>
        /// This only sets the flag in this stub, while Unity also sends OnEnable or OnDisable to
        /// the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        /// <summary>
        /// This is a plain field in this stub, so setting it keeps localPosition and the world
        /// position moves. Unity's parent setter keeps the world position instead.
        /// </summary>
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        // Children follow their parent, mirrored where its scale is negative
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent == null ? value : Vector3.Scale(value - parent.position, Inverse(parent.lossyScale));
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public bool IsChildOf(Transform other) => this == other || parent != null && parent.IsChildOf(other);

        static Vector3 Inverse(Vector3 scale) => new Vector3(1 / scale.x, 1 / scale.y, 1 / scale.z);
    }

    public static class Time
    {
        /// <summary>
        /// This is fixed at 0.02 in this stub, the same in Update as in FixedUpdate, whereas Unity
        /// gives the real frame time outside FixedUpdate.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        // Draws nothing: there is no renderer
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class Application
    {
        // Set by Quit; the host's loop reads it and ends
        public static bool quitting;

        public static void Quit() => quitting = true;
    }

    public static class Engine
    {
        public static readonly List<GameObject> objects = new();
        internal static readonly HashSet<GameObject> destroyed = new();
        static readonly HashSet<MonoBehaviour> awake = new(), started = new();

        // One frame: Awake, Start, FixedUpdate, the physics step, Update, then destruction and a requested scene load
        public static void Frame()
        {
            // Here Awake and Start both wait for the next Frame and run in it, and FixedUpdate
            // runs exactly once per frame. Unity calls Awake as an object is loaded or
            // instantiated, and it may run FixedUpdate zero or several times in a frame.
            foreach (var behaviour in Behaviours().Where(awake.Add))
            {
                Send(behaviour, "Awake");
            }
            foreach (var behaviour in Behaviours().Where(b => awake.Contains(b) && started.Add(b)))
            {
                Send(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours().Where(started.Contains))
            {
                Send(behaviour, "FixedUpdate");
            }
            Physics2D.Step();
            foreach (var behaviour in Behaviours().Where(started.Contains))
            {
                Send(behaviour, "Update");
            }
            objects.RemoveAll(o => destroyed.Any(d => o.transform.IsChildOf(d.transform)));
            destroyed.Clear();
            SceneManagement.SceneManager.LoadRequested();
        }

        // Unity calls the scripts' private messages by name
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host registers the builder of each scene under its number
        public static readonly Dictionary<int, Action> scenes = new();
        static int requested = -1;

        public static void LoadScene(int sceneBuildIndex) => requested = sceneBuildIndex;

        // Clears the scene and builds the requested one
        public static void LoadRequested()
        {
            if (requested < 0)
            {
                return;
            }
            Engine.objects.Clear();
            scenes[requested]();
            requested = -1;
        }
    }
}
