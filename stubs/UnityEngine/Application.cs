// Stand-in for UnityEngine.Application. persistentDataPath is a folder that the host or a test sets;
// Quit ends the app through EngineLoop.Quit; OpenURL records the address it was asked to open.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string dataPath = "";

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Read-only in Unity, where the platform fixes the folder. Here a host or test sets it,
        /// and a change calls PlayerPrefs.Save before switching folders and PlayerPrefs.Unload
        /// after.
        /// </summary>
        public static string persistentDataPath
        {
            get { return dataPath; }
            set
            {
                if (dataPath == value) return;
                PlayerPrefs.Save();
                dataPath = value ?? "";
                PlayerPrefs.Unload();
            }
        }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); }
        public static void Quit() { EngineLoop.Quit(); }
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            EngineLoop.Post(() => callback(SystemInfo.deviceUniqueIdentifier, false, ""));
            return true;
        }

        internal static void RaiseLog(string message, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }
}
