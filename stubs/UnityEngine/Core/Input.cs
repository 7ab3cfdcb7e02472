// Stand-in for UnityEngine.Input, KeyCode, Touch, TouchPhase (Unity engine); the state is set by UnityEngine.StandIn.Host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Prev = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Vector3 s_Mouse, s_PrevMouse;

        internal static void SetKey(KeyCode key, bool down) { if (down) s_Down.Add(key); else s_Down.Remove(key); }
        internal static void SetAxis(string name, float value) => s_Axes[name] = value;
        internal static void SetMouse(Vector3 p) => s_Mouse = p;
        internal static void EndFrame() { s_Prev.Clear(); s_Prev.UnionWith(s_Down); s_PrevMouse = s_Mouse; }
        internal static void Clear() { s_Down.Clear(); s_Prev.Clear(); s_Axes.Clear(); s_Mouse = s_PrevMouse = Vector3.zero; }

        public static bool GetKey(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key) && !s_Prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Down.Contains(key) && s_Prev.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => s_Mouse;

        public static bool GetButtonUp(string buttonName)
        {
            foreach (var k in ButtonKeys(buttonName)) if (GetKeyUp(k)) return true;
            return false;
        }
        static KeyCode[] ButtonKeys(string name)
        {
            switch (name)
            {
                case "Fire1": return new[] { KeyCode.Mouse0, KeyCode.LeftControl };
                case "Fire2": return new[] { KeyCode.Mouse1, KeyCode.LeftAlt };
                case "Fire3": return new[] { KeyCode.Mouse2, KeyCode.LeftShift };
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter };
                case "Cancel": return new[] { KeyCode.Escape };
                default: throw new ArgumentException("Input Button " + name + " is not setup.");
            }
        }

        public static float GetAxis(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out float v)) return v;
            switch (axisName)
            {
                case "Mouse X": return (s_Mouse.x - s_PrevMouse.x) * 0.1f;
                case "Mouse Y": return (s_Mouse.y - s_PrevMouse.y) * 0.1f;
                case "Horizontal": return KeyAxis(KeyCode.D, KeyCode.RightArrow) - KeyAxis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return KeyAxis(KeyCode.W, KeyCode.UpArrow) - KeyAxis(KeyCode.S, KeyCode.DownArrow);
                default: return 0f;
            }
        }
        /// <summary>
        /// Horizontal and Vertical jump straight between -1, 0 and 1 with no sensitivity or gravity
        /// ramp, unlike Unity's default axes.
        /// </summary>
        static float KeyAxis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        /// <summary>
        /// No touch is ever reported and GetTouch throws for any index, whereas Unity reports real
        /// touches on touch devices.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
    }
}
