// Stand-in for UnityEngine.GameObject: components, active state, tags, Find, and the messages that
// activation and SendMessage deliver to scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfInternal = true;
        internal bool isAsset;
        internal bool dontDestroy;
        readonly Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            _transform = new RectTransform();
            _transform.Attach(this);
            if (register) EngineLoop.Register(this);
            else isAsset = true;
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is stored as the tag in this stub, unlike Unity, which throws when the tag
        /// has not been defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which logs an error when the
        /// value is outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfInternal; } }
        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed) return false;
                for (Transform t = _transform; t != null; t = t.parentInternal)
                    if (!t.gameObject.activeSelfInternal) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfInternal == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfInternal = value;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive) AwakeTree();
            else if (wasActive && !nowActive) DisableTree(this);
        }

        // Awake (once) and OnEnable for every component that is now active in the hierarchy.
        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            List<GameObject> objs = new List<GameObject>();
            Collect(this, objs);
            foreach (GameObject go in objs)
                foreach (Component c in go.components.ToArray())
                    if (!c.awoken && Alive(c) && go.activeInHierarchy) { c.awoken = true; EngineLoop.Call(c, "Awake"); }
            foreach (GameObject go in objs)
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && b.enabledInternal && Alive(c) && go.activeInHierarchy && !b.onEnabledSent)
                    { b.onEnabledSent = true; EngineLoop.Call(c, "OnEnable"); }
        }

        static bool Alive(Object o) { return IsAlive(o); }

        static void Collect(GameObject go, List<GameObject> into)
        {
            if (!go.activeSelfInternal) return;
            into.Add(go);
            foreach (Transform child in go._transform.children.ToArray()) Collect(child.gameObject, into);
        }

        internal static void DisableTree(GameObject root)
        {
            List<GameObject> objs = new List<GameObject>();
            CollectAll(root, objs);
            foreach (GameObject go in objs)
            {
                if (go != root && !go.activeSelfInternal) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.onEnabledSent) { b.onEnabledSent = false; EngineLoop.Call(c, "OnDisable"); }
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        internal static void CollectAll(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go._transform.children.ToArray()) CollectAll(child.gameObject, into);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return _transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerialized(c, typeof(MonoBehaviour), 0);
            c.Attach(this);
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            }
            if (activeInHierarchy)
            {
                c.awoken = true;
                EngineLoop.Call(c, "Awake");
                if (c is Behaviour b && b.enabledInternal && IsAlive(c) && activeInHierarchy)
                { b.onEnabledSent = true; EngineLoop.Call(c, "OnEnable"); }
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && IsAlive(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (IsAlive(c) && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t && IsAlive(c)) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            AddInChildren(this, includeInactive, list);
            return list.ToArray();
        }
        static void AddInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeSelfInternal) return;
            foreach (Component c in go.components) if (c is T t && IsAlive(c)) list.Add(t);
            foreach (Transform child in go._transform.children) AddInChildren(child.gameObject, includeInactive, list);
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && IsAlive(c) && EngineLoop.Call(c, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in EngineLoop.SceneObjects())
                {
                    if (go.transform.parentInternal != null || go.name != rootName || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
