// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
// Plain but real: destroyed objects equal null, components live on game objects, the lifecycle is called
// by reflection from Engine (see Engine.cs), Instantiate deep-copies a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }

    public class Object
    {
        static int nextId = 1;
        internal int id = nextId++;
        internal bool destroyed;
        string objName;

        public virtual string name { get { Check(); return objName; } set { Check(); objName = value; } }
        internal string RawName { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return id; }
        internal void Check()
        {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && destroyed); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return objName + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) obj.DestroyNow(); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Marks the root of whatever hierarchy the object sits in, so a child's whole tree is
            // kept. Unity instead honours this call only for root objects, or for components on
            // them, and warns otherwise.
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectsOfType(typeof(T), includeInactive).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (var go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy && !includeInactive) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components) if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) list.Add(c);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldStays) where T : Object { return (T)Clone(original, parent, worldStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var r = Clone(original, null, false);
            Transform t = (r as GameObject)?.transform ?? (r as Component)?.transform;
            if (t) { t.position = position; t.rotation = rotation; }
            return (T)r;
        }

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)CloneMethod.Invoke(original, null);
                copy.id = nextId++;
                copy.objName = original.objName + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = srcGo.CopyTree(map);
            clone.RawName = srcGo.RawName + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            if (parent) clone.transform.SetParent(parent, worldStays);
            clone.RefreshActive(true);
            return original is GameObject ? clone : (Object)map[original];
        }

        internal static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static void Remap(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, RemapValue(f.GetValue(target), map));
        }

        static object RemapValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsPrimitive)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
                return copy;
            }
            var type = v.GetType();
            if (v is IList l && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var e in l) copy.Add(RemapValue(e, map));
                return copy;
            }
            bool system = type.Namespace != null && type.Namespace.StartsWith("System");
            if (system && type.IsGenericType && (v is IDictionary || type.Name.StartsWith("HashSet"))) return Activator.CreateInstance(type, v);
#pragma warning disable SYSLIB0050 // Unity copies [Serializable] classes, so that flag is what counts here.
            if (type.IsClass && type.IsSerializable && !system && !(v is Delegate))
#pragma warning restore SYSLIB0050
            {
                if (map.TryGetValue(v, out var done)) return done;
                var copy = CloneMethod.Invoke(v, null);
                map[v] = copy;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, RemapValue(f.GetValue(copy), map));
                return copy;
            }
            return v;
        }
    }


    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool activeState;
        internal bool keepOnLoad;
        /// <summary>
        /// Any string is accepted here. Unity throws when a tag is assigned that is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            RawName = name;
            var t = new Transform();
            t.Attach(this);
            Engine.AddRoot(this);
            activeState = true;
            foreach (var type in types) AddComponent(type);
        }
        internal GameObject(string name, bool copy) { RawName = name; Engine.AddRoot(this); }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { Check(); return (Transform)components[0]; } }
        public bool activeSelf { get { Check(); return selfActive; } }
        public bool activeInHierarchy { get { Check(); return activeState; } }
        /// <summary>
        /// Always reports the active scene. Unity gives the scene the object actually belongs to,
        /// which differs for objects kept across loads.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public void SetActive(bool value)
        {
            Check();
            selfActive = value;
            RefreshActive(false);
        }

        internal void RefreshActive(bool created)
        {
            var parent = transform.parent;
            bool now = selfActive && (parent == null || parent.gameObject.activeState);
            if (now == activeState && !created) return;
            if (created) activeState = false;
            if (now == activeState) return;
            activeState = now;
            foreach (var c in components.ToArray()) if (c is Behaviour b) b.ActiveChanged();
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) if (child) child.gameObject.RefreshActive(created);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Check();
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (type == typeof(RectTransform)) return (transform as RectTransform) ?? RectTransform.Replace(transform);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            if (c is Behaviour b) b.Added();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { Check(); return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && c).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type t) { return GetComponentsInChildren(t, false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject go, Type type, bool inactive, List<Component> list)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && c));
            foreach (var ch in go.transform.children) Collect(ch.gameObject, type, inactive, list);
        }
        /// <summary>
        /// Walks up through the parents without checking whether they are active. Unity's
        /// parameterless overload returns only components on active game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public T[] GetComponentsInParent<T>() { var l = new List<T>(); for (var t = transform; t != null; t = t.parent) l.AddRange(t.gameObject.GetComponents<T>()); return l.ToArray(); }

        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) found |= mb.CallByName(method, value);
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Matches the exact name only. Unity also accepts a path of names separated by '/'.
            return Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.RawName == name);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // The whole hierarchy, parent first, is disabled and gets OnDestroy while all of it is alive.
            var tree = GetComponentsInChildren<Transform>(true).Select(t => t.owner).ToList();
            foreach (var go in tree) if (go.activeState) { go.activeState = false; foreach (var c in go.components.ToArray()) if (c is Behaviour b) b.ActiveChanged(); }
            foreach (var go in tree) foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) mb.Destroyed();
            var p = transform.parent;
            if (p) p.children.Remove(transform);
            foreach (var go in tree)
            {
                Engine.RemoveRoot(go);
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
        }

        internal GameObject CopyTree(Dictionary<object, object> map)
        {
            var go = new GameObject(RawName, true) { selfActive = selfActive, tag = tag, layer = layer };
            map[this] = go;
            foreach (var c in components)
            {
                if (!c) continue;
                var copy = c.CopyFor(go);
                map[c] = copy;
            }
            foreach (var ch in transform.children)
            {
                var cc = ch.gameObject.CopyTree(map);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject owner;
        internal virtual void Attach(GameObject go) { owner = go; go.components.Add(this); }
        internal Component CopyFor(GameObject go)
        {
            // MemberwiseClone copies every field of the component, including private ones without
            // SerializeField. Unity's Instantiate does not copy those, because it copies only
            // serialized state.
            var copy = (Component)CloneMethod.Invoke(this, null);
            copy.id = GetInstanceID() + 1000000 + go.GetInstanceID();
            copy.destroyed = false;
            copy.owner = go;
            copy.Copied();
            go.components.Add(copy);
            return copy;
        }
        internal virtual void Copied() { }

        public GameObject gameObject { get { Check(); return owner; } }
        public Transform transform { get { Check(); return owner.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.tag == t; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool inactive) { return gameObject.GetComponentInChildren<T>(inactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool inactive) { return gameObject.GetComponentsInChildren<T>(inactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }
        public void SendMessage(string m) { gameObject.SendMessage(m); }
        public void SendMessage(string m, object v) { gameObject.SendMessage(m, v); }
        public void SendMessage(string m, object v, SendMessageOptions o) { gameObject.SendMessage(m, v, o); }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { owner.DestroyNow(); return; }
            if (this is Behaviour b && b.isActiveAndEnabled) { b.enabledState = false; b.ActiveChanged(); }
            if (this is MonoBehaviour mb) mb.Destroyed();
            owner.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledState = true;
        bool wasOn;
        public bool enabled
        {
            get { return enabledState; }
            set { Check(); if (enabledState == value) return; enabledState = value; ActiveChanged(); }
        }
        public bool isActiveAndEnabled { get { return enabledState && owner != null && owner.activeState; } }
        internal override void Copied() { wasOn = false; }
        internal virtual void Added() { ActiveChanged(); }
        internal void ActiveChanged()
        {
            if (destroyed) return;
            bool on = isActiveAndEnabled && !destroyed;
            if (owner != null && owner.activeState && this is MonoBehaviour m0) m0.EnsureAwake();
            if (on == wasOn) return;
            wasOn = on;
            OnActiveChanged(on);
        }
        internal virtual void OnActiveChanged(bool on) { }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitFor;
        internal float waitUntil;
        internal bool done;
        internal string methodName;
        internal IEnumerator root;
        internal int lastFrame = -1;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();
        internal readonly List<(string method, float at, float repeat)> invokes = new List<(string, float, float)>();

        internal override void Copied() { base.Copied(); awoken = started = false; SetField("routines", new List<Coroutine>()); SetField("invokes", new List<(string, float, float)>()); }
        void SetField(string n, object v) { typeof(MonoBehaviour).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, v); }

        internal void EnsureAwake()
        {
            if (awoken) return;
            awoken = true;
            Call("Awake");
        }
        internal override void OnActiveChanged(bool on)
        {
            if (on) { Engine.Track(this); Call("OnEnable"); }
            else
            {
                foreach (var r in routines) r.done = true;
                routines.Clear();
                Call("OnDisable");
            }
        }
        internal void Destroyed() { if (awoken) Call("OnDestroy"); invokes.Clear(); }

        internal bool Call(string method, params object[] args)
        {
            var m = Engine.FindMethod(GetType(), method, args.Length);
            if (m == null) return false;
            object r;
            try { r = m.Invoke(this, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
            if (r is IEnumerator en) StartCoroutine(en);
            return true;
        }
        internal bool CallByName(string method, object value)
        {
            var m = Engine.FindMethod(GetType(), method, 1) ?? Engine.FindMethod(GetType(), method, 0);
            if (m == null) return false;
            return Call(method, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            if (!isActiveAndEnabled) { c.done = true; Debug.LogError("Coroutine couldn't be started because the game object '" + owner.RawName + "' is inactive!"); return c; }
            routines.Add(c);
            Engine.Advance(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            var c = StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
            c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines.Where(c => c.root == routine || c.stack.Contains(routine)).ToList()) Stop(c); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Stop(routine); }
        public void StopCoroutine(string methodName) { foreach (var c in routines.Where(c => c.methodName == methodName).ToList()) Stop(c); }
        public void StopAllCoroutines() { foreach (var c in routines.ToList()) Stop(c); }
        void Stop(Coroutine c) { c.done = true; routines.Remove(c); }

        public void Invoke(string methodName, float time) { invokes.Add((methodName, Time.time + time, -1f)); Engine.Track(this); }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
        public bool IsInvoking(string methodName) { return invokes.Any(i => i.method == methodName); }
        public bool IsInvoking() { return invokes.Count > 0; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    /// <summary>
    /// Min and max are discarded in this stub. Unity's attribute keeps them as public fields.
    /// </summary>
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    public class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// AddComponent in this stub ignores this attribute. Unity refuses to add a second component of
    /// such a type to one game object.
    /// </summary>
    public class DisallowMultipleComponent : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
}
