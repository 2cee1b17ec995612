// Stand-in for the Unity engine: part of the plain stand-in that lets the game's scripts run
// without Unity; renders nothing. The frame loop (driven by the host), the life cycle of
// behaviours, coroutines, Invoke, SendMessage, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        int resumeFrame;
        double resumeTime;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready => !done && Engine.Frame >= resumeFrame && Engine.now >= resumeTime - 1e-6 && (waitFor == null || waitFor.done);

        // Runs to the next yield and notes what it waits for: the next frame, game time, or another
        // coroutine.
        internal void Step()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
            }
            resumeFrame = Engine.inFrame ? Engine.Frame + 1 : Engine.Frame;
            WaitForSeconds wait = done ? null : routine.Current as WaitForSeconds;
            resumeTime = wait == null ? 0 : Engine.now + wait.seconds;
            waitFor = done ? null : routine.Current as Coroutine;
        }
    }

    // Host-facing, not part of Unity: runs the frames.
    public static class Engine
    {
        class Invocation
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double due;
            public bool done;
        }

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double now;
        internal static bool inFrame;

        public static int Frame { get; private set; }

        // One frame: Awake still pending, Start, Update (objects made during the frame wait for the
        // next one), coroutines, due Invokes, the Destroy queue; then game time moves on by
        // deltaTime and the one-frame input is cleared.
        public static void Step()
        {
            inFrame = true;
            List<MonoBehaviour> behaviours = objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.destroyed && mb.go.activeInHierarchy)
                {
                    Awake(mb);
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (Runs(mb) && !mb.started)
                {
                    mb.started = true;
                    Hook(mb, "Start");
                }
            }
            // Only Update runs each frame here. LateUpdate and FixedUpdate are never called,
            // unlike Unity, which also calls them on every enabled behaviour of an active object.
            foreach (MonoBehaviour mb in behaviours)
            {
                if (Runs(mb) && mb.started)
                {
                    Hook(mb, "Update");
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Ready)
                {
                    co.Step();
                }
            }
            coroutines.RemoveAll(co => co.done);
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!inv.done && now >= inv.due - 1e-6)
                {
                    inv.done = true;
                    Call(inv.owner, inv.method, null);
                }
            }
            invokes.RemoveAll(inv => inv.done);
            destroyQueue.ForEach(DestroyNow);
            destroyQueue.Clear();
            objects.RemoveAll(go => go.destroyed);
            // Game time moves on by a fixed 1/60 s each frame, whatever time really passes, unlike
            // Unity, where deltaTime follows the real length of the frame.
            now += Time.deltaTime;
            Frame++;
            Input.EndFrame();
            inFrame = false;
        }

        // Destroys every scene object at once and starts the clock again; registered prefabs stay.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                DestroyNow(go);
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Input.Clear();
            now = 0;
            Frame = 0;
            inFrame = false;
            Application.requestedLevel = null;
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.awoken && mb.go.activeInHierarchy;

        internal static void Awake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Hook(mb, "Awake");
            }
        }

        static void Hook(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null && Call(mb, m, null) is IEnumerator routine)
            {
                mb.StartCoroutine(routine);
            }
        }

        // A parameterless method of the behaviour's own classes, private ones included.
        static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (!methods.TryGetValue((type, name), out found))
            {
                for (Type t = type; t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(name, Members, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        // Calls into game code; an exception is logged, as Unity does, and the caller goes on.
        static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void AddInvoke(MonoBehaviour mb, string methodName, float delay)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = mb, method = m, due = now + delay });
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
            {
                co.done |= ReferenceEquals(co.owner, mb);
            }
        }

        // Calls the named method (taking the value, or nothing) on each behaviour of an active object.
        internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options)
        {
            int received = 0;
            foreach (Component c in go.components.ToArray())
            {
                MethodInfo m = c is MonoBehaviour && go.activeInHierarchy ? FindMessage(c.GetType(), methodName, value) : null;
                if (m != null)
                {
                    received++;
                    Type p = m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null;
                    object arg = value == null && p != null && p.IsValueType ? Activator.CreateInstance(p) : value;
                    Call(c, m, p == null ? null : new[] { arg });
                }
            }
            if (received == 0 && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        static MethodInfo FindMessage(Type type, string name, object value)
        {
            MethodInfo none = null, one = null;
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Members))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && ps.Length == 0)
                    {
                        none = none ?? m;
                    }
                    else if (m.Name == name && ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        one = one ?? m;
                    }
                }
            }
            return value != null ? one ?? none : none ?? one;
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (was != go.activeInHierarchy)
            {
                SetAwake(go, !was);
            }
        }

        // Waking calls Awake on the behaviours of the object and its active children; putting to
        // sleep (deactivation) stops their coroutines, as in Unity.
        static void SetAwake(GameObject go, bool wake)
        {
            if (wake && (go.asset || go.destroyed || !go.activeInHierarchy))
            {
                return;
            }
            // Waking calls only Awake and sleeping only stops coroutines. OnEnable and OnDisable
            // are never sent here, unlike Unity, which calls them on the behaviours whenever the
            // object becomes active or inactive in the hierarchy.
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && wake)
                {
                    Awake(mb);
                }
                else if (c is MonoBehaviour sleeper)
                {
                    StopCoroutines(sleeper);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                SetAwake(child.go, wake);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go?.asset == true)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }
            // OnDestroy is never called on destroyed behaviours here, unlike Unity, which calls it
            // on each behaviour that had been awoken.
            o.destroyed = true;
            if (o is Component component)
            {
                component.go.components.Remove(component);
                StopCoroutines(component as MonoBehaviour);
                invokes.RemoveAll(inv => inv.owner == component);
            }
            if (!ReferenceEquals(go, null))
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.go);
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c);
                    }
                }
                go.transform.destroyed = true;
                go.transform.parentTr?.children.Remove(go.transform);
            }
        }

        // A prefab: out of the scene and never woken.
        internal static void MakeAsset(GameObject go)
        {
            go.asset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                MakeAsset(child.go);
            }
        }

        // Instantiate: a copy of the whole hierarchy, fields copied as Unity serialises them, then
        // Awake when active.
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                throw new ArgumentException("Cannot instantiate " + original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            SetAwake(copy, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(n);
                    map[c] = n;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Transform t = CloneTree(child.go, map).transform;
                t.parentTr = copy.transform;
                copy.transform.children.Add(t);
            }
            return copy;
        }

        // The engine's own components copy all their state; game classes copy their public and
        // [SerializeField] fields, and the rest keeps its initialiser.
        static void CopyFields(Object source, Object copy, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Namespace == "UnityEngine";
                foreach (FieldInfo f in t == typeof(MonoBehaviour) ? new FieldInfo[0] : t.GetFields(Members))
                {
                    object value;
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && CopyValue(f.GetValue(source), f.FieldType, map, !engine, out value))
                    {
                        f.SetValue(copy, value);
                    }
                }
            }
        }

        // False when the field is not copied. Objects in the copied hierarchy map to their copies;
        // arrays and lists are new; in game classes a null string, array or list becomes empty, as
        // Unity serialises them; HashSet, Dictionary, delegates and other classes are not copied.
        static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, bool serialised, out object result)
        {
            Object o = value as Object;
            Object mapped;
            result = ReferenceEquals(o, null) ? value : o.destroyed ? null : map.TryGetValue(o, out mapped) ? mapped : o;
            if (!ReferenceEquals(o, null) || typeof(Object).IsAssignableFrom(type) || type.IsValueType)
            {
                return true;
            }
            if (type == typeof(string) || type == typeof(Gradient))
            {
                result = value is Gradient g ? g.Copy() : value ?? (serialised && type == typeof(string) ? "" : null);
                return true;
            }
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element == null || !(typeof(Object).IsAssignableFrom(element) || element.IsValueType || element == typeof(string)))
            {
                // In game classes, fields and list elements of any other class, [Serializable]
                // ones included, are skipped and keep their initialiser here. Unity copies
                // [Serializable] classes and lists of them field by field.
                return !serialised;
            }
            IList items = (IList)value;
            if (items == null && !serialised)
            {
                return true;
            }
            Array copy = Array.CreateInstance(element, items == null ? 0 : items.Count);
            for (int i = 0; i < copy.Length; i++)
            {
                object item;
                CopyValue(items[i], element, map, serialised, out item);
                copy.SetValue(item, i);
            }
            result = type.IsArray ? copy : Activator.CreateInstance(type, copy);
            return true;
        }
    }
}
