// A stand-in for the Unity engine, not Unity itself: objects, their hierarchy and the life of their behaviours.
// It draws nothing. Engine is the host's side: it loads a scene and steps its frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static bool loaded;

        // Builds a scene: the objects that build makes and that hang under the roots it returns; the rest are prefabs.
        public static void Load(Func<GameObject[]> build)
        {
            loaded = false;
            roots.Clear();
            roots.AddRange(build());
            loaded = true;
            foreach (MonoBehaviour b in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList()) Call(b, "Awake");
        }
        internal static void Made(GameObject o) { if (loaded) roots.Add(o); }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> live = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in live) if (b.enabled && b.gameObject.live) Call(b, "Update");
            Input.axes.Clear();
            Input.keyDown = KeyCode.None;
        }

        // As Unity, an exception in a script is written out and the frame goes on.
        internal static void Call(object o, string method)
        {
            try
            {
                o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(o, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject copy = Copy(original, null, copies);
            foreach (KeyValuePair<object, object> pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, v != null && copies.TryGetValue(v, out object c) ? c : v);
                    }
            // Awake runs here on every copied behaviour, under inactive objects too, whereas Unity
            // calls Awake only once such an object is first activated.
            foreach (MonoBehaviour b in copy.GetComponentsInChildren<MonoBehaviour>(true)) Engine.Call(b, "Awake");
            return copy;
        }
        static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> copies)
        {
            GameObject copy = new GameObject(original.name, original.components.Skip(1).Select(c => c.GetType()).Prepend(original.transform.GetType()).ToArray());
            copies[original] = copy;
            for (int i = 0; i < copy.components.Count; i++) copies[original.components[i]] = copy.components[i];
            copy.tag = original.tag;
            copy.activeSelf = original.activeSelf;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Transform child in original.transform.children) Copy(child.gameObject, copy.transform, copies);
            return copy;
        }

        /// <summary>
        /// Destroy takes effect at once here and calls no OnDestroy, while Unity waits until the
        /// end of the current frame; a destroyed object also never compares equal to null here,
        /// unlike in Unity.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject o)
            {
                Engine.roots.Remove(o);
                o.transform.Detach();
            }
            else if (obj is Component c) c.gameObject.components.Remove(c);
        }

        // The live components of a type: on active objects of the scene.
        public static T[] FindObjectsOfType<T>() => Engine.roots.ToList().SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal readonly List<Component> components = new List<Component>();

        // A UI component, such as Image or Text, gives the object a RectTransform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Add(components.Any(t => typeof(RectTransform).IsAssignableFrom(t) || typeof(UI.Graphic).IsAssignableFrom(t)) ? new RectTransform() : new Transform());
            foreach (Type t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) Add((Component)Activator.CreateInstance(t));
            Engine.Made(this);
        }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => activeSelf && (transform.parent == null ? Engine.roots.Contains(this) : transform.parent.gameObject.live);
        /// <summary>
        /// SetActive only sets the flag: unlike Unity, it calls no OnEnable, OnDisable or pending
        /// Awake.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component, new()
        {
            T c = (T)Add(new T());
            if (live) Engine.Call(c, "Awake");
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => includeInactive || activeSelf
            ? components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray()
            : new T[0];
        // Calls the method on every behaviour of the object, as Unity's SendMessage.
        public void SendMessage(string methodName) { foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        /// <summary>
        /// A message that no behaviour has is skipped silently in this stub, whereas Unity's
        /// SendMessage by default logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            Engine.roots.Remove(gameObject);
            Detach();
            (this.parent = parent)?.children.Add(this);
            if (!worldPositionStays) return;
            position = p;
            rotation = r;
        }
        internal void Detach()
        {
            parent?.children.Remove(this);
            parent = null;
        }
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
            if (relativeTo == Space.Self) localRotation *= q;
            else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, anchoredPosition;
    }
}
