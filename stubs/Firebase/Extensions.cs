// Stand-in for the Firebase Unity SDK's task extensions (namespace Firebase.Extensions): ContinueWithOnMainThread
// runs the continuation on the engine loop (EngineLoop.Post, the next frame) once the task has ended, and the
// task it returns ends after the continuation has run.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            task.ContinueWith(ended => EngineLoop.Post(() =>
            {
                try { continuation(ended); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); throw; }
            }));
            return done.Task;
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return ContinueWithOnMainThread((Task)task, ended => continuation(task));
        }
    }
}
