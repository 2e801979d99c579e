// Stand-in for the Firebase Unity SDK's core (namespace Firebase): the dependency check reports
// DependencyStatus.Available. FirebaseController continues it with a plain ContinueWith and then
// touches Unity objects (Invoke); a real Task would run that continuation on the thread pool, so the
// task returned here runs ContinueWith continuations on the engine loop (next frame) instead.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        public static LoopTask<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return new LoopTask<DependencyStatus>(DependencyStatus.Available);
        }
    }

    // A completed Task<T> whose ContinueWith(Action<Task<T>>) runs the continuation on the engine loop.
    public sealed class LoopTask<T> : Task<T>
    {
        internal LoopTask(T result) : base(() => result)
        {
            RunSynchronously();
        }

        public new Task ContinueWith(Action<Task<T>> continuationAction)
        {
            Task continuation = new Task(() => continuationAction(this));
            EngineLoop.Post(() => continuation.RunSynchronously());
            return continuation;
        }
    }
}
