// Stand-in for UnityEngine.Debug: messages go to Application.logMessageReceived (nothing is printed here), errors
// with the stack they were logged from and exceptions as "Type: message" with the stack they were thrown from.
// isDebugBuild is false: this is a release build, so the scripts' debug shortcuts stay shut.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error = 0, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Application.RaiseLog(Convert.ToString(message), "", LogType.Log); }
        public static void LogError(object message) { Application.RaiseLog(Convert.ToString(message), new StackTrace(1, true).ToString(), LogType.Error); }
        public static void LogException(Exception exception) { Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
