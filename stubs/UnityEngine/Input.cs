// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: touches and keys come from the host/tests through the StandIn* calls and last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281, F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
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
        public static bool touchSupported { get { return true; } }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || GetMouseButtonDown(0); } }
        public static bool anyKey { get { return keysDown.Count > 0 || current.Length > 0; } }

        // The mouse is simulated from the first touch, as on a device.
        static bool FirstTouch(TouchPhase a, TouchPhase b) { return current.Length > 0 && (current[0].phase == a || current[0].phase == b); }
        // The first touch is the left button; StandInKeyDown(KeyCode.Mouse1) presses the right one.
        public static bool GetMouseButtonDown(int button) { return button == 0 && FirstTouch(TouchPhase.Began, TouchPhase.Began) || keysDown.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && FirstTouch(TouchPhase.Ended, TouchPhase.Canceled); }
        public static bool GetMouseButton(int button) { return button == 0 && current.Length > 0 && current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled; }
        public static Vector3 mousePosition { get { return lastMouse; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static float GetAxis(string axisName) { return 0f; }
    }
}
