// A plain stand-in for the Unity engine, not the engine: only the members that src/ and example/ call.
// The host (example/ or a test) builds the scene and sets each frame's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Makes a new empty object that copies only the name, active flag and parent, unlike
        /// Unity, which also copies the original's components and transform.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            return copy;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Only sets the flag, unlike Unity, which also calls OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            SendMessageTo(component, "Awake");
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SendMessage(string methodName) => components.ToList().ForEach(c => SendMessageTo(c, methodName));

        private static void SendMessageTo(Component component, string methodName)
        {
            component.GetType()
                .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(component, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 position;
    }

    public class MonoBehaviour : Component
    {
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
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
    }

    public struct Ray
    {
        public Vector3 origin;
    }

    // Orthographic, looking along +z: one screen pixel is one world unit.
    public class Camera : Component
    {
        private static readonly List<Camera> all = new List<Camera>();

        public static Camera main => all.FirstOrDefault(c => c.gameObject.activeSelf && c.gameObject.tag == "MainCamera");

        private void Awake() => all.Add(this);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 p = transform.position;
            return new Ray { origin = new Vector3(p.x + pos.x, p.y + pos.y, p.z) };
        }
    }

    // A box of the given size centred on its position.
    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        public Vector3 size = new Vector3(1, 1, 1);

        private void Awake() => all.Add(this);
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        // Rays run along +z, as the camera casts them.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            Vector3 o = ray.origin;
            // A collider that contains the origin is hit here at distance 0, unlike Unity, where
            // RaycastAll misses colliders the ray starts inside; the ray's direction and length
            // are ignored.
            return Collider.all
                .Where(c => c.gameObject.activeSelf
                    && Math.Abs(o.x - c.transform.position.x) <= c.size.x / 2
                    && Math.Abs(o.y - c.transform.position.y) <= c.size.y / 2
                    && c.transform.position.z + c.size.z / 2 >= o.z)
                .Select(c => new RaycastHit { collider = c, distance = Math.Max(0, c.transform.position.z - c.size.z / 2 - o.z) })
                .ToArray();
        }
    }

    public enum KeyCode
    {
        BackQuote
    }

    // This frame's input, set by the host.
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> MouseButtonsDown = new HashSet<int>();
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => MouseButtonsDown.Contains(button);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        private Action<T0> listeners = arg0 => { };

        public void AddListener(Action<T0> call) => listeners += call;

        public void Invoke(T0 arg0) => listeners(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        public Events.UnityEvent<string> onEndEdit = new Events.UnityEvent<string>();
    }
}
