// Stand-in for the Unity engine's object model and player loop (UnityEngine): GameObjects,
// components, the script lifecycle, coroutines and Instantiate, run headless by a host program.
// Written from what the game's scripts call; it is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // As in the engine, a destroyed object, or a component that was never added to a
        // GameObject, compares equal to null.
        internal virtual bool Alive
        {
            get { return !destroyed; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive;
            bool bNull = b is null || !b.Alive;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Unity's ToString gives the name followed by the type in parentheses; this stub returns
        /// only the name, and null for a component with no GameObject.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return PlayerLoop.Clone(original);
        }

        /// <summary>
        /// Does nothing here; in Unity the target survives the next scene load, but
        /// PlayerLoop.Reset destroys it with everything else.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            PlayerLoop.objects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            PlayerLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            PlayerLoop.Refresh(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Searches inactive children and an inactive self too; Unity's overload without
        /// includeInactive skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// Like GetComponentInChildren above, this also returns components on inactive GameObjects,
        /// which Unity's default overload skips.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject?.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        internal override bool Alive
        {
            get { return !destroyed && gameObject is not null; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public bool CompareTag(string value)
        {
            return gameObject.CompareTag(value);
        }

        internal Component CloneShallow()
        {
            return (Component)MemberwiseClone();
        }

        /// <summary>Called on a copy made by Instantiate, to give it its own mutable state.</summary>
        internal virtual void Cloned()
        {
        }
    }

    /// <summary>
    /// Position and rotation relative to the parent; scale is kept but does not scale children.
    /// </summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>Setting it keeps the world position and rotation, as the engine does.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                SetParentRaw(value);
                position = worldPosition;
                rotation = worldRotation;
                PlayerLoop.Refresh(gameObject);
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (parentTransform is not null) parentTransform.children.Remove(this);
            parentTransform = value;
            if (value is not null) value.children.Add(this);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb) PlayerLoop.RefreshOne(mb);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && gameObject is not null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enableSent;
        internal bool started;
        internal List<Coroutine> routines = new List<Coroutine>();

        /// <summary>
        /// Starts even on an inactive GameObject and runs the routine to its first yield at once;
        /// Unity refuses to start it there and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return PlayerLoop.StartRoutine(this, (IEnumerator)PlayerLoop.Send(this, methodName), methodName);
        }

        /// <summary>Stops only the coroutines that were started by this name.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in routines.Where(c => c.name == methodName)) c.done = true;
            routines.RemoveAll(c => c.done);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in routines) c.done = true;
            routines.Clear();
        }

        internal override void Cloned()
        {
            awoken = enableSent = started = false;
            routines = new List<Coroutine>();
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal string name;
        internal object waitFor;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    /// <summary>
    /// The host's side of the engine: every object of the scene, the lifecycle messages and one
    /// frame at a time.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Runs one frame: Start where due, Update, coroutines, LateUpdate.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            List<MonoBehaviour> due;
            while ((due = Behaviours().Where(b => !b.started && b.isActiveAndEnabled).ToList()).Count > 0)
            {
                foreach (MonoBehaviour b in due.Where(b => !b.started && b.isActiveAndEnabled))
                {
                    b.started = true;
                    // A Start declared as returning IEnumerator is only called here, so its body
                    // never runs; Unity runs such a Start as a coroutine.
                    Send(b, "Start");
                }
            }

            List<MonoBehaviour> running = Behaviours().Where(b => b.started).ToList();
            foreach (MonoBehaviour b in running)
            {
                if (b.isActiveAndEnabled) Send(b, "Update");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.routines.Count > 0).ToList())
            {
                foreach (Coroutine c in b.routines.ToList())
                {
                    if (!c.done && c.steppedFrame != Time.frameCount && b.gameObject.activeInHierarchy && Ready(c)) Step(c);
                }
                b.routines.RemoveAll(c => c.done);
            }
            foreach (MonoBehaviour b in running)
            {
                if (b.isActiveAndEnabled) Send(b, "LateUpdate");
            }
        }

        /// <summary>Destroys every object, as quitting the game does, so a new scene can start.</summary>
        public static void Reset()
        {
            // No OnDisable or OnDestroy is sent here, unlike quitting in Unity; coroutines just
            // stop because their objects leave the list.
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            Input.touches.Clear();
            Input.mouseButtonDown = Input.mouseButtonHeld = false;
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>());
        }

        internal static void Refresh(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) RefreshOne(mb);
            foreach (Transform child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        /// <summary>Sends Awake, OnEnable and OnDisable as the component's state now calls for.</summary>
        internal static void RefreshOne(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken && mb.gameObject.activeInHierarchy)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool on = mb.awoken && mb.isActiveAndEnabled;
            if (on && !mb.enableSent)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!on && mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
            }
            if (!mb.gameObject.activeInHierarchy) mb.StopAllCoroutines();
        }

        /// <summary>Calls the script method of that name, private or not, if the script has one.</summary>
        internal static object Send(MonoBehaviour target, string method, params object[] args)
        {
            var key = (target.GetType(), method, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo info))
            {
                for (Type t = target.GetType(); info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                }
                methods[key] = info;
            }
            if (info == null) return null;
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a physics message to every script on the object.</summary>
        internal static void SendAll(GameObject go, string method, object arg)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Send(mb, method, arg);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { routine = routine, name = name };
            if (routine == null) return c;
            owner.routines.Add(c);
            Step(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (c.waitFor is WaitForSeconds) return Time.time >= c.resumeAt;
            if (c.waitFor is WWW www) return www.isDone;
            // Anything else yielded, including another coroutine or a nested IEnumerator, resumes
            // on the next frame; Unity waits for a yielded coroutine to finish.
            return true;
        }

        static void Step(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            c.waitFor = c.routine.Current;
            if (c.waitFor is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
        }

        /// <summary>
        /// Copies the object with its children and components. References to objects inside the
        /// copied tree point at the copies; the copy has no parent and keeps activeSelf.
        /// </summary>
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => c is not Transform))
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only fields that hold an Object directly are redirected to the copies;
                        // Unity also remaps references inside serialized lists and arrays.
                        if (field.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped)) field.SetValue(c, mapped);
                    }
                }
            }
            Refresh(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name; Unity appends "(Clone)" to the name of the root it
            // returns.
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.active = source.active;
            go.transform.SetParentRaw(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => c is not Transform))
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // and leaves lists and other reference fields shared with the original; Unity
                // copies only serialized fields, each list as a new one.
                Component copy = c.CloneShallow();
                copy.gameObject = go;
                copy.Cloned();
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }
    }
}
