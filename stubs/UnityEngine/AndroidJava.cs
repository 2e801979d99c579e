// Stand-in for the engine's bridge to Android (AndroidJavaClass/AndroidJavaObject), a device side that is not
// rebuilt: it answers the calls the scripts make of the device and of the game's Android plugin as a plain
// device would (API level from SystemInfo.operatingSystem, no other apps installed; moving the task to the
// back pauses the app).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }

        // No native reference is held on this side, so there is nothing to release.
        public void Dispose() { }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "moveTaskToBack") EngineLoop.Pause(true);
            return default(T) is bool ? (T)(object)true : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result = null;
            switch (methodName)
            {
                case "appInstalledOrNot": result = false; break;
                case "checkOsVersion": result = ApiLevel() >= Convert.ToInt32(args[0]); break;
            }
            return result is T t ? t : default(T);
        }

        static int ApiLevel()
        {
            Match m = Regex.Match(SystemInfo.operatingSystem, @"API-(\d+)");
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
