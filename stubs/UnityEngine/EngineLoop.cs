// The engine stand-in's frame loop, which the host and the tests drive. Each frame advances a simulated
// clock by FrameTime (no wall-clock sleeping) and runs, as Unity does: posted callbacks, Start, FixedUpdate,
// the 2D physics step (Physics2D.Simulate), Update, pending Invokes, coroutines, LateUpdate, end-of-frame
// coroutines, then the pending Destroys.
// Exceptions thrown by scripts are logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FrameTime = 1f / 30f;
        public static readonly List<Exception> Exceptions = new List<Exception>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static bool inEndOfFrame;

        internal sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        internal static void Register(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            GameObject.CollectAll(go, tree);
            foreach (GameObject g in tree)
            {
                g.isAsset = false;
                if (!objects.Contains(g)) objects.Add(g);
            }
        }

        internal static GameObject[] SceneObjects()
        {
            return objects.FindAll(o => Object.IsAlive(o) && !o.isAsset).ToArray();
        }

        // Runs a callback on the loop at the start of the next frame (the SDK stand-ins answer this way).
        public static void Post(Action action)
        {
            lock (posted) posted.Add(action);
        }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - FrameTime * 0.5f) Step();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                Step();
            }
            return true;
        }

        public static void Step()
        {
            Time.Advance(FrameTime);

            Action[] actions;
            lock (posted) { actions = posted.ToArray(); posted.Clear(); }
            foreach (Action a in actions)
            {
                try { a(); } catch (Exception e) { Log(e); }
            }

            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.started && mb.isActiveAndEnabled && Object.IsAlive(mb)) { mb.started = true; Call(mb, "Start"); }
            // FixedUpdate runs exactly once per frame here, and Physics2D then steps by that
            // frame's deltaTime. Unity runs FixedUpdate zero or more times a frame on its fixed
            // timestep.
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled && Object.IsAlive(mb)) Call(mb, "FixedUpdate");
            Physics2D.Simulate(Time.deltaTime);
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled && Object.IsAlive(mb)) Call(mb, "Update");

            foreach (PendingInvoke inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.time < inv.due) continue;
                if (!Object.IsAlive(inv.target)) { Remove(inv); continue; }
                if (inv.repeat > 0f) inv.due += inv.repeat; else Remove(inv);
                Call(inv.target, inv.method);
            }

            foreach (Coroutine co in running.ToArray())
                if (!co.endOfFrame && co.Ready()) co.MoveNext();

            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled && Object.IsAlive(mb)) Call(mb, "LateUpdate");

            inEndOfFrame = true;
            foreach (Coroutine co in running.ToArray())
                if (co.endOfFrame && co.Ready()) co.MoveNext();
            inEndOfFrame = false;

            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (Time.time + 1e-4f < d.Value) continue;
                destroys.Remove(d);
                if (Object.IsAlive(d.Key)) DestroyNow(d.Key);
            }
            Input.KeysDown.Clear();
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            foreach (PendingInvoke inv in target.invokes.ToArray())
                if (method == null || inv.method == method) Remove(inv);
        }

        static void Remove(PendingInvoke inv)
        {
            invokes.Remove(inv);
            inv.target.invokes.Remove(inv);
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!Object.IsAlive(go) || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            }
            return list;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            PendingInvoke inv = new PendingInvoke { target = target, method = method, due = Time.time + time, repeat = repeat };
            invokes.Add(inv);
            target.invokes.Add(inv);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                List<GameObject> tree = new List<GameObject>();
                GameObject.CollectAll(go, tree);
                if (active) GameObject.DisableTree(go);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c.awoken && !(c is Transform)) Call(c, "OnDestroy");
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray()) Kill(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
                go.transform.parentInternal = null;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject. Unity instead refuses
                // with an error and destroys nothing.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b && b.onEnabledSent) { b.onEnabledSent = false; Call(c, "OnDisable"); }
                if (c.awoken) Call(c, "OnDestroy");
                Kill(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
            obj.OnDestroyed();
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                foreach (PendingInvoke inv in mb.invokes.ToArray()) Remove(inv);
            }
            c.destroyed = true;
        }

        // Sends a Unity message to a script: true when the script has the method.
        internal static bool Call(Object c, string method, object arg = null)
        {
            object result = Invoke(c, method, arg, out bool found);
            // Here any message that returns an IEnumerator starts a coroutine. Unity allows this
            // for Start and some event messages, but it gives an error for Update, LateUpdate and
            // FixedUpdate written as coroutines.
            if (result is IEnumerator routine && c is MonoBehaviour mb && Object.IsAlive(mb)) mb.StartCoroutine(routine);
            return found;
        }

        internal static object Invoke(Object c, string method, object arg, out bool found)
        {
            found = false;
            if (!(c is MonoBehaviour) && !(c is ScriptableObject)) return null;
            MethodInfo m = Find(c.GetType(), method, arg);
            if (m == null) return null;
            found = true;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e) { Log(e.InnerException ?? e); }
            catch (Exception e) { Log(e); }
            return null;
        }

        static MethodInfo Find(Type type, string method, object arg)
        {
            string key = type.FullName + "::" + method;
            if (!methodCache.TryGetValue(key, out MethodInfo[] candidates))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == method && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) list.Add(mi);
                    if (list.Count > 0) break;
                }
                candidates = list.ToArray();
                methodCache[key] = candidates;
            }
            foreach (MethodInfo mi in candidates)
            {
                ParameterInfo[] ps = mi.GetParameters();
                if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return mi;
            }
            foreach (MethodInfo mi in candidates)
                if (mi.GetParameters().Length == 0) return mi;
            foreach (MethodInfo mi in candidates)
                if (mi.GetParameters().Length == 1 && mi.GetParameters()[0].HasDefaultValue) return mi;
            return null;
        }

        public static void Log(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // An app close: OnApplicationQuit to every script, PlayerPrefs saved, every object destroyed.
        public static void Quit()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours()) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            Clear();
            PlayerPrefs.Unload();
        }

        // For tests: a fresh engine with no objects, empty PlayerPrefs in memory and the clock at zero.
        public static void Reset()
        {
            Clear();
            PlayerPrefs.Unload();
            PlayerPrefs.DeleteAll();
            Exceptions.Clear();
        }

        static void Clear()
        {
            // Scripts' OnDisable/OnDestroy may make new objects while the scene goes: those go too.
            for (int pass = 0; pass < 5 && objects.Exists(Object.IsAlive); pass++)
                foreach (GameObject go in objects.ToArray())
                    if (Object.IsAlive(go) && go.transform.parentInternal == null) DestroyNow(go);
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear();
            invokes.Clear();
            destroys.Clear();
            running.Clear();
            lock (posted) posted.Clear();
            Time.ResetClock();
        }

        // Sends OnApplicationPause(paused) to every active script, as the engine does when the app goes to the background.
        public static void Pause(bool paused)
        {
            // Only OnApplicationPause is sent. On Android, Unity also sends
            // OnApplicationFocus(false) when the app leaves the foreground.
            foreach (MonoBehaviour mb in ActiveBehaviours()) Call(mb, "OnApplicationPause", paused);
        }
    }
}
