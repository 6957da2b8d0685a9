// Stands in for the Unity engine: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_Name;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj) { if ((object)obj != null) PlayerLoop.ScheduleDestroy(obj); }
        public static void DestroyImmediate(Object obj) { if ((object)obj != null) PlayerLoop.DestroyNow(obj); }
        /// <summary>
        /// The empty body ignores the target. Unity keeps such an object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        static Object FindObjectOfType(Type type)
        {
            foreach (var go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public static Object Instantiate(Object original) { return Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

        static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(srcRoot, map);
            root.name = srcRoot.name + "(Clone)";
            // Fields are remapped on the memberwise copies, so every other field keeps the
            // source's value, private and non-serialized ones included. Objects they reference,
            // other than arrays and List<T>, stay shared with the source. Unity builds clones by
            // serialization, so its non-serialized fields are not copied and nested serializable
            // objects are duplicated.
            foreach (var pair in map) if (pair.Value is Component c) Remap(c, map);
            PlayerLoop.RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = (GameObject)src.MemberwiseClone();
            go.components = new List<Component>();
            go.asset = false;
            map[src] = go;
            GameObject.all.Add(go);
            foreach (var c in src.components)
            {
                var cc = (Component)c.MemberwiseClone();
                cc.go = go;
                cc.ResetEngineState();
                go.components.Add(cc);
                map[c] = cc;
                if (cc is MonoBehaviour mb) PlayerLoop.behaviours.Add(mb);
            }
            var t = go.transform;
            t.parentT = null;
            t.children = new List<Transform>();
            foreach (var child in src.transform.children)
            {
                var ct = CloneTree(child.gameObject, map).transform;
                ct.parentT = t;
                t.children.Add(ct);
            }
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var type = c.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(c, n); }
                    else if (v is Array arr)
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var n2)) copy.SetValue(n2, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var n3) ? n3 : e);
                        f.SetValue(c, copy);
                    }
                }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        bool m_Active = true;
        internal bool asset, placeholder, part;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.go = this;
            this.components.Add(t);
            all.Add(this);
            foreach (var c in components) AddComponent(c);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public int layer { get; set; }
        internal string tag = "Untagged";
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT)
                    if (!t.go.m_Active) return false;
                return !destroyed && !transform.root.go.asset;
            }
        }

        internal static GameObject Asset(string name)
        {
            var go = new GameObject(name) { asset = true };
            all.Remove(go);
            return go;
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            PlayerLoop.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                PlayerLoop.behaviours.Add(mb);
                PlayerLoop.Refresh(mb);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            // When no component matches, Unity returns null. Here the result comes from
            // Placeholder.Supply instead.
            return Placeholder.Supply(this, type);
        }
        public T GetComponentInChildren<T>() { return (T)(object)transform.GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)transform.GetComponentInChildren(typeof(T), includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return transform.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value)
        {
            bool any = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) any |= PlayerLoop.Send(mb, methodName, value) || PlayerLoop.Send(mb, methodName);
            if (!any)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (var go in all.ToArray())
                if (go.activeInHierarchy && (go.name == name || PathOf(go).EndsWith("/" + name.TrimStart('/')))) return go;
            return null;
        }

        static string PathOf(GameObject go)
        {
            string path = "";
            for (var t = go.transform; t != null; t = t.parentT) path = "/" + t.go.name + path;
            return path;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go?.name; } set { if (go != null) go.name = value; } }

        internal virtual void ResetEngineState() { destroyed = false; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        internal Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var c in GetComponentsInChildren(typeof(T), includeInactive)) list.Add((T)(object)c);
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(transform, type, includeInactive, list);
            // When nothing matches, Unity returns an empty array. Here Placeholder.Supply can add
            // one component, provided the search includes inactive objects or this object is
            // active.
            if (list.Count == 0 && (includeInactive || go.activeInHierarchy) && Placeholder.Supply(go, type, true) is Component c) list.Add(c);
            return list.ToArray();
        }

        static void Collect(Transform t, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !t.go.activeInHierarchy) return;
            foreach (var c in t.go.components) if (type.IsInstanceOfType(c)) list.Add(c);
            foreach (var child in t.children.ToArray()) Collect(child, type, includeInactive, list);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy)
                    foreach (var c in t.go.components) if (c is T x) list.Add(x);
            return list.ToArray();
        }

    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && go != null) PlayerLoop.Refresh(mb);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal override void ResetEngineState()
        {
            base.ResetEngineState();
            awoken = started = onEnabled = false;
            coroutines = new List<Coroutine>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.MoveNext();
            return co;
        }


        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToArray()) co.Stop();
        }
    }
}
