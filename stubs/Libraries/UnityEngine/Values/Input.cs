// Stand-in for Unity's UnityEngine.Input, KeyCode, Touch and TouchPhase: no touches, no mouse buttons; keys are pressed by the
// host with the stand-in-only Input.PressKey(KeyCode), which makes GetKeyDown and GetKey true during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();

        /// <summary>Stand-in only: the host presses a key; GetKeyDown/GetKey answer true during the next frame.</summary>
        public static void PressKey(KeyCode key) { lock (pressed) pressed[key] = Time.frameCount + 1; }
        public static bool GetKeyDown(KeyCode key) { lock (pressed) return pressed.TryGetValue(key, out int f) && f == Time.frameCount; }
        public static bool GetKey(KeyCode key) => GetKeyDown(key);
        internal static void Forget() { lock (pressed) pressed.Clear(); }
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static float GetAxis(string axisName) => 0f;
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");
    }
}
