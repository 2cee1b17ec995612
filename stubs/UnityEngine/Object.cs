// Stand-in for the Unity engine: part of the plain stand-in that lets the game's scripts run
// without Unity; renders nothing. The object model: objects, game objects, components, transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        public override string ToString() => name + " (" + GetType().Name + ")";

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public static Object Instantiate(Object original) => Engine.Clone(original);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);

        // Takes effect at the end of the current frame, or of the next one when called between frames.
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.destroyQueue.Add(obj);
            }
        }

        // Live scene objects (not prefabs), active ones only unless includeInactive.
        public static T[] FindObjectsOfType<T>(bool includeInactive = false)
        {
            return Engine.objects.Where(go => !go.destroyed && (includeInactive || go.activeInHierarchy))
                .SelectMany(go => new Object[] { go }.Concat(go.components)).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        internal bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentTr == null || transform.parentTr.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active != value)
            {
                bool was = activeInHierarchy;
                active = value;
                Engine.ActiveChanged(this, was);
            }
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        // Awake at once when the object is active in the scene, else when it is first activated.
        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !asset)
            {
                Engine.Awake(mb);
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Calls the named method (public or private, taking the value or nothing) on each
        // behaviour of the object, if it is active.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => Engine.SendMessage(this, methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options);
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>() => go.GetComponent<T>();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => Engine.SendMessage(go, methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(go, methodName, null, options);
    }

    // Positions add up along the parents; rotation and scale do not move children here.
    public sealed class Transform : Component
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get { return parentTr == null ? localPosition : parentTr.position + localPosition; }
            set { localPosition = parentTr == null ? value : value - parentTr.position; }
        }

        // Keeps the world position, as Unity's transform.parent = x does.
        public Transform parent
        {
            get { return parentTr; }
            set
            {
                for (Transform t = value; t != null; t = t.parentTr)
                {
                    if (t == this)
                    {
                        Debug.LogError("Cannot make '" + name + "' a child of itself or of its own children.");
                        return;
                    }
                }
                Vector3 world = position;
                bool was = go.activeInHierarchy;
                parentTr?.children.Remove(this);
                parentTr = value;
                parentTr?.children.Add(this);
                position = world;
                Engine.ActiveChanged(go, was);
            }
        }

        // True when this object or a parent is scaled to zero on any axis.
        internal bool ScaledToZero
        {
            get
            {
                for (Transform t = this; t != null; t = t.parentTr)
                {
                    if (t.localScale.x == 0f || t.localScale.y == 0f || t.localScale.z == 0f)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        // Runs to its first yield at once.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
    }
}
