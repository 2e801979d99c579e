// Stand-in for the engine's prefab serializer: reads a prefab's data file (JSON, "<name>.prefab" under the
// build's Resources) into an asset GameObject tree, which Instantiate copies into live objects.
//
//   { "active": false, "tag": "Player", "layer": 8, "position": [x, y, z], "rotation": [x, y, z], "scale": [x, y, z],
//     "size": [w, h],
//     "components": { "TypeName": { "field": value, ... }, ... },
//     "children": { "childName": { ...the same... }, ... } }
//
// A field holds a number, string, bool, enum name, list, [x, y, z(, w)] vector or colour, or a serialized class as
// an object. A reference to an object of the same prefab is its path from the root ("." for the root): the
// GameObject, or its component of the field's type; "@Path" loads an asset from Resources. A control's event
// (a Button's onClick, a Toggle's onValueChanged, an InputField's onEndEdit) lists its persistent calls:
// [{ "target": "path", "method": "Name", "argument": value }]; with no argument, the event's own value is passed.
// A key "Type#2" adds a second component of that type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Prefabs
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static Dictionary<string, Type> types;

        public static GameObject Read(string name, string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                List<Action> fields = new List<Action>();
                GameObject root = Node(name, doc.RootElement, null, fields);
                foreach (Action set in fields) set();
                return root;
            }
        }

        // The object and its children; the components' fields are set once the whole tree stands, so that any path resolves.
        static GameObject Node(string name, JsonElement node, GameObject parent, List<Action> fields)
        {
            GameObject go = new GameObject(name, false);
            if (parent != null) go.transform.SetParentRaw(parent.transform);
            foreach (JsonProperty p in node.EnumerateObject())
                switch (p.Name)
                {
                    case "active": go.activeSelfInternal = p.Value.GetBoolean(); break;
                    case "tag": go.tag = p.Value.GetString(); break;
                    case "layer": go.layer = p.Value.GetInt32(); break;
                    case "position": go.transform.localPosition = (Vector3)Read(p.Value, typeof(Vector3), go); break;
                    case "rotation": go.transform.localEulerAngles = (Vector3)Read(p.Value, typeof(Vector3), go); break;
                    case "scale": go.transform.localScale = (Vector3)Read(p.Value, typeof(Vector3), go); break;
                    case "size": ((RectTransform)go.transform).sizeDelta = (Vector2)Read(p.Value, typeof(Vector2), go); break;
                    case "children":
                        foreach (JsonProperty child in p.Value.EnumerateObject()) Node(child.Name, child.Value, go, fields);
                        break;
                    case "components":
                        foreach (JsonProperty c in p.Value.EnumerateObject())
                        {
                            Type type = TypeNamed(c.Name.Split('#')[0]);
                            Component component = c.Name.Contains("#") ? go.AddComponent(type) : go.GetComponent(type) ?? go.AddComponent(type);
                            JsonElement values = c.Value.Clone();
                            fields.Add(() => Fill(component, values, go));
                        }
                        break;
                    default: throw new FormatException("prefab " + name + ": unknown key " + p.Name);
                }
            return go;
        }

        static Type TypeNamed(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, t => t != null); }
                    foreach (Type t in all)
                        if (typeof(Component).IsAssignableFrom(t))
                        {
                            types[t.FullName] = t;
                            if (!types.ContainsKey(t.Name) || t.Namespace == null) types[t.Name] = t;
                        }
                }
            }
            if (types.TryGetValue(name, out Type type)) return type;
            types = null;
            throw new TypeLoadException("prefab component type " + name + " not found");
        }

        static void Fill(object target, JsonElement values, GameObject at)
        {
            foreach (JsonProperty p in values.EnumerateObject())
            {
                FieldInfo f = null;
                for (Type t = target.GetType(); t != null && f == null; t = t.BaseType)
                    f = t.GetField(p.Name, Members | BindingFlags.DeclaredOnly);
                if (f != null) { Set(target, f.FieldType, () => f.GetValue(target), v => f.SetValue(target, v), p.Value, at); continue; }
                PropertyInfo prop = target.GetType().GetProperty(p.Name, Members);
                if (prop == null) throw new MissingMemberException(target.GetType().Name, p.Name);
                Set(target, prop.PropertyType, () => prop.GetValue(target), v => prop.SetValue(target, v), p.Value, at);
            }
        }

        static void Set(object target, Type type, Func<object> get, Action<object> set, JsonElement value, GameObject at)
        {
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                UnityEventBase e = (UnityEventBase)get();
                foreach (JsonElement call in value.EnumerateArray()) e.persistentCalls.Add(Call(call, at));
            }
            else set(Read(value, type, at));
        }

        static PersistentCall Call(JsonElement call, GameObject at)
        {
            GameObject target = (GameObject)Find(at, call.GetProperty("target").GetString(), typeof(GameObject));
            string method = call.GetProperty("method").GetString();
            Object receiver = null;
            MethodInfo m = null;
            foreach (Object o in new List<Object>(target.components) { target })
            {
                m = Method(o.GetType(), method);
                if (m != null) { receiver = o; break; }
            }
            if (m == null) throw new MissingMethodException(target.name, method);
            PersistentCall pc = new PersistentCall { target = receiver, method = m };
            if (call.TryGetProperty("argument", out JsonElement arg))
            {
                pc.hasArgument = true;
                pc.argument = Read(arg, m.GetParameters()[0].ParameterType, at);
            }
            return pc;
        }

        static MethodInfo Method(Type type, string name)
        {
            foreach (MethodInfo mi in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
                if (mi.Name == name && mi.GetParameters().Length <= 1) return mi;
            return null;
        }

        // The root's descendant at the path ("." is the root), as the GameObject or its component of the type asked for.
        static Object Find(GameObject at, string path, Type type)
        {
            Transform root = at.transform.root;
            Transform t = path == "." ? root : root.Find(path);
            if (t == null) throw new FormatException("prefab " + root.name + ": no object at " + path);
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            Component c = t.gameObject.GetComponent(type);
            if (c == null) throw new FormatException("prefab " + root.name + ": " + path + " has no " + type.Name);
            return c;
        }

        static object Read(JsonElement e, Type t, GameObject at)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                string path = e.GetString();
                if (path.StartsWith("@")) return Resources.Load(path.Substring(1), t == typeof(Object) ? typeof(GameObject) : t);
                return Find(at, path, t);
            }
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsValueType && e.ValueKind == JsonValueKind.Array)
            {
                List<object> parts = new List<object>();
                foreach (JsonElement x in e.EnumerateArray()) parts.Add(x.GetSingle());
                return Activator.CreateInstance(t, parts.ToArray());
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x, item, at));
                if (!t.IsArray) return list;
                Array arr = Array.CreateInstance(item, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            object o = t.IsValueType || t.GetConstructor(Members, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            Cloner.FillSerialized(o, typeof(object), 1);
            Fill(o, e, at);
            return o;
        }
    }
}
