// Stand-ins for the device side of the engine: SystemInfo, Screen, Input (no player input arrives unless a
// test or host sets it).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "device-0001";
        public static string deviceModel { get; set; } = "Stand-in Device";
        public static string operatingSystem { get; set; } = "Android OS 9 / API-28";
        public static int systemMemorySize { get; set; } = 4096;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
    }

    public enum ScreenOrientation { }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
    }

    // Input as the host or a test sets it: keys pressed this frame, the mouse and touches.
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> MouseButtons = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static bool touchPressureSupported { get; set; }
        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return MouseButtons.Contains(button); }
    }
}
