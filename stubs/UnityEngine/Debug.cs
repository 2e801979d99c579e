// Stand-in for UnityEngine.Debug: messages go to Application.logMessageReceived (nothing is printed).
// isDebugBuild is false: this is a release build, so the scripts' debug shortcuts stay shut.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Application.RaiseLog(Convert.ToString(message), LogType.Log); }
        public static void LogError(object message) { Application.RaiseLog(Convert.ToString(message), LogType.Error); }
        public static void LogException(Exception exception) { Application.RaiseLog(exception.ToString(), LogType.Exception); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
