// Stand-in for UnityEngine.Events: a UnityEvent runs the persistent calls its prefab wired (see Prefabs.cs),
// then its listeners in the order they were added.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// A persistent call whose method returns an IEnumerator is started here as a coroutine on its
    /// MonoBehaviour target, whereas Unity only calls the method and discards the enumerator, so
    /// such a coroutine never runs there.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(object value)
        {
            foreach (PersistentCall call in persistentCalls.ToArray()) call.Invoke(value);
        }
    }

    // One call a prefab wired to an event: the target's method, with the argument given or the event's own value.
    internal sealed class PersistentCall
    {
        public Object target;
        public MethodInfo method;
        public bool hasArgument;
        public object argument;

        public void Invoke(object value)
        {
            if (!Object.IsAlive(target)) return;
            object[] args = method.GetParameters().Length == 0 ? null : new[] { hasArgument ? argument : value };
            object result = null;
            try { result = method.Invoke(target, args); }
            catch (TargetInvocationException e) { EngineLoop.Log(e.InnerException ?? e); }
            if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
        }
    }
}
