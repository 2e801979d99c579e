// Stand-in for Unity's coroutines and yield instructions, resumed by EngineLoop on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal bool done;
        internal bool endOfFrame;
        int resumeFrame;
        float resumeTime = -1f;
        Coroutine waitCoroutine;
        AsyncOperation waitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
            EngineLoop.running.Add(this);
        }

        internal bool Runs(IEnumerator routine) { return stack.Count > 0 && stack.ToArray()[stack.Count - 1] == routine; }

        internal bool Ready()
        {
            if (done) return false;
            if (Time.frameCount < resumeFrame) return false;
            if (resumeTime >= 0f && Time.time + 1e-4f < resumeTime) return false;
            if (waitCoroutine != null && !waitCoroutine.done) return false;
            if (waitOperation != null && !waitOperation.isDone) return false;
            if (endOfFrame && !EngineLoop.inEndOfFrame) return false;
            return true;
        }

        internal void Stop()
        {
            done = true;
            EngineLoop.running.Remove(this);
            owner.coroutines.Remove(this);
        }

        internal void MoveNext()
        {
            resumeTime = -1f; waitCoroutine = null; waitOperation = null; endOfFrame = false;
            while (!done)
            {
                if (stack.Count == 0 || !Object.IsAlive(owner)) { Stop(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Log(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                resumeFrame = Time.frameCount + 1;
                if (y is CustomYieldInstruction custom) { stack.Push(custom); return; } // first asked on the next frame, as the engine does
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) { resumeTime = Time.time + ws.seconds; }
                else if (y is WaitForEndOfFrame) { endOfFrame = true; resumeFrame = Time.frameCount; }
                else if (y is Coroutine c) { waitCoroutine = c; resumeFrame = Time.frameCount; }
                else if (y is AsyncOperation op) { waitOperation = op; resumeFrame = Time.frameCount; }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Nothing in Coroutine.MoveNext handles this yield, so it resumes as yield null does, on the
    /// next frame's pass after Update. Unity resumes it right after the next physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    // Waits in unscaled time, so a paused game (timeScale 0) does not hold it.
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float end;
        public WaitForSecondsRealtime(float time) { end = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup + 1e-4f < end; } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// A handler added after Complete has run is never called here; Unity calls a handler that
        /// is registered after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
