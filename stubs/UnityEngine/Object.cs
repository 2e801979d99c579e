// Stand-in for UnityEngine.Object: names, instance ids, Instantiate/Destroy and Unity's "fake null"
// (a destroyed object compares equal to null).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int id = nextId++;
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value ?? ""; } }

        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && !IsAlive(this)); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return IsAlive(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj)) EngineLoop.DestroyNow(obj);
        }
        /// <summary>
        /// This stub marks the root of the given object's hierarchy, so a child's whole hierarchy
        /// is kept. Unity applies this only to root GameObjects or components on them, and warns
        /// otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        internal virtual void OnDestroyed() { }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) return go;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && IsAlive(c)) return c;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static Object Instantiate(Object original) { return Instantiate(original, null, true); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Here an Object that is neither a GameObject nor a Component is copied field by
                // field. Its reference fields are shared and its instance id is kept, so the
                // copy's hash code equals the original's. Unity gives the copy its own instance id
                // and copies its serialized data.
                Object copy = (Object)original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = Cloner.Clone(srcGo, parent, worldPositionStays);
            if (original is Component comp)
                return clone.components[srcGo.components.IndexOf(comp)];
            return clone;
        }

        internal object CloneShallow() { return MemberwiseClone(); }
    }

    // Copies a GameObject hierarchy with its components; references into the copied hierarchy are re-pointed
    // at the copies, as Unity's Instantiate does. Awake/OnEnable run once the whole copy exists.
    static class Cloner
    {
        public static GameObject Clone(GameObject src, Transform parent, bool worldPositionStays)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParentRaw(parent);
            if (parent == null || worldPositionStays)
            {
                copy.transform.position = src.transform.position;
                copy.transform.rotation = src.transform.rotation;
            }
            EngineLoop.Register(copy);
            copy.AwakeTree();
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false);
            go.tag = src.tag; go.layer = src.layer;
            go.activeSelfInternal = src.activeSelf;
            map[src] = go; map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        // A field's value in the copy: references into the copied hierarchy re-pointed, arrays, lists and
        // [Serializable] classes copied member by member, as the engine's serializer does.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 8) return v;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : v;
            Type t = v.GetType();
            if (v is UnityEngine.Events.UnityEventBase)
            {
                // Each copy has its own event, starting with the listeners the original held; its persistent calls
                // go to the copies of their targets.
                object copy = Activator.CreateInstance(t, true);
                // Listeners the original holds at run time go into the copy too. Unity's
                // Instantiate carries over only the serialized persistent calls, so listeners
                // added by code do not reach a Unity copy.
                for (Type b = t; b != typeof(object); b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(v) is System.Collections.IList listeners)
                            foreach (object listener in listeners)
                                ((System.Collections.IList)f.GetValue(copy)).Add(listener is UnityEngine.Events.PersistentCall call ? new UnityEngine.Events.PersistentCall
                                {
                                    target = (Object)CopyValue(call.target, map, depth + 1), method = call.method,
                                    hasArgument = call.hasArgument, argument = CopyValue(call.argument, map, depth + 1)
                                } : listener);
                return copy;
            }
            if (v is Array arr)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList nl = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (object e in (System.Collections.IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            // Only [Serializable] classes declared outside any namespace get their own copy here.
            // One declared in a namespace stays shared with the original, while Unity copies
            // serializable classes in any namespace.
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(v is string) && !(v is Delegate) && t.Namespace == null)
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // The fields the engine serializes in a script: public or [SerializeField], not readonly or [NonSerialized],
        // of a type it can keep; the others start from their initial values in the copy. The engine's own
        // components (this assembly) copy their whole state.
        // As the engine's serializer leaves a script or asset: a serialized list, array or [Serializable] class
        // that its code leaves null holds an empty one.
        internal static void FillSerialized(object target, Type upTo, int depth)
        {
            for (Type t = target.GetType(); t != null && t != upTo && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (depth > 7 || !Serialized(f) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft))
                    {
                        object value = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(ft, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft);
                        FillSerialized(value, typeof(object), depth + 1);
                        f.SetValue(target, value);
                    }
                }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) return false;
            Type t = f.FieldType;
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == typeof(Object).Assembly || Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            }
            if (from is Behaviour fb) ((Behaviour)to).enabledInternal = fb.enabled;
        }
    }
}
