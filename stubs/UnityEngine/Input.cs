// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: touches and keys come from the host/tests through the StandIn* calls and last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        P = 112, S = 115, T = 116, V = 118,
        Home = 278,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Vector3 lastMouse;

        // Stand-in: the touches of the coming frame (kept for one frame).
        public static void StandInSetTouches(params Touch[] t)
        {
            current = t ?? new Touch[0];
            if (current.Length > 0) lastMouse = current[0].position;
        }
        // Stand-in: the key is down (and held) for the coming frame.
        public static void StandInKeyDown(KeyCode k) { keysDown.Add(k); }

        internal static void EndFrame() { current = new Touch[0]; keysDown.Clear(); }
        internal static void Clear() { EndFrame(); lastMouse = Vector3.zero; multiTouchEnabled = true; }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }

        // The mouse is simulated from the first touch, as on a device.
        static bool FirstTouch(TouchPhase a, TouchPhase b) { return current.Length > 0 && (current[0].phase == a || current[0].phase == b); }
        // The first touch is the left button; StandInKeyDown(KeyCode.Mouse1) presses the right one.
        public static bool GetMouseButtonDown(int button) { return button == 0 && FirstTouch(TouchPhase.Began, TouchPhase.Began) || keysDown.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && FirstTouch(TouchPhase.Ended, TouchPhase.Canceled); }
        public static Vector3 mousePosition { get { return lastMouse; } }
    }
}
