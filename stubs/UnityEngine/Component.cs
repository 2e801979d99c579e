// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the script side of the object model,
// with coroutines and Invoke run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;
        internal bool awoken;
        internal bool started;

        internal void Attach(GameObject go)
        {
            gameObjectRef = go;
            name = go.name;
            go.components.Add(this);
        }

        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef.transform; } }
        public override string name { get { return gameObjectRef != null ? gameObjectRef.name : base.name; } set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; } }

        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObjectRef.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    }

    public class Behaviour : Component
    {
        internal bool enabledInternal = true;
        internal bool onEnabledSent;

        public bool enabled
        {
            get { return enabledInternal; }
            set
            {
                if (enabledInternal == value) return;
                enabledInternal = value;
                if (gameObjectRef == null || !gameObjectRef.activeInHierarchy) return;
                if (value && !onEnabledSent)
                {
                    if (!awoken) { awoken = true; EngineLoop.Call(this, "Awake"); }
                    onEnabledSent = true; EngineLoop.Call(this, "OnEnable");
                }
                else if (!value && onEnabledSent) { onEnabledSent = false; EngineLoop.Call(this, "OnDisable"); }
            }
        }
        public bool isActiveAndEnabled { get { return enabledInternal && gameObjectRef != null && gameObjectRef.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<EngineLoop.PendingInvoke> invokes = new List<EngineLoop.PendingInvoke>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObjectRef == null || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine, null);
            coroutines.Add(co);
            co.MoveNext();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = EngineLoop.Invoke(this, methodName, value, out bool found);
            if (!found) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            IEnumerator routine = result as IEnumerator;
            if (routine == null) return null;
            Coroutine co = StartCoroutine(routine);
            if (co != null) co.methodName = methodName;
            return co;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.Runs(routine)) co.Stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.methodName == methodName) co.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        /// <summary>
        /// A repeatRate of zero or less gives a single call here, since EngineLoop repeats only a
        /// positive rate; Unity refuses such a rate with an error instead.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
        public bool IsInvoking(string methodName) { return invokes.Exists(i => i.method == methodName); }
    }
}
