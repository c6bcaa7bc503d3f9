// Stand-in for the Unity engine (UnityEngine): Input and KeyCode (state set by the host; edges last one frame). Plain, no devices.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> knownAxes = new HashSet<string> { "Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel" };
        static Vector3 mouse;

        // ---- host side ----
        /// <summary>Presses or releases a key; GetKeyDown/GetKeyUp see the change during the next frame only.</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown == held.Contains(key)) return;
            if (isDown) { held.Add(key); down.Add(key); } else { held.Remove(key); up.Add(key); }
        }
        /// <summary>Mouse buttons 0..6 are KeyCode.Mouse0..Mouse6.</summary>
        public static void SetMouseButton(int button, bool isDown) => SetKey(KeyCode.Mouse0 + button, isDown);
        /// <summary>Moves the pointer; "Mouse X"/"Mouse Y" get the move (× 0.1) for this frame.</summary>
        public static void SetMousePosition(Vector3 position)
        {
            axes["Mouse X"] = Axis("Mouse X") + (position.x - mouse.x) * 0.1f;
            axes["Mouse Y"] = Axis("Mouse Y") + (position.y - mouse.y) * 0.1f;
            mouse = position;
        }
        /// <summary>Sets an axis value; "Mouse X"/"Mouse Y" fall back to 0 after the frame, other axes keep it.</summary>
        public static void SetAxis(string axisName, float value) { knownAxes.Add(axisName); axes[axisName] = value; }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            axes.Remove("Mouse X"); axes.Remove("Mouse Y"); axes.Remove("Mouse ScrollWheel");
        }
        internal static void Reset() { held.Clear(); EndFrame(); axes.Clear(); mouse = Vector3.zero; }
        static float Axis(string n) => axes.TryGetValue(n, out float v) ? v : 0f;

        // ---- game side ----
        public static Vector3 mousePosition => mouse;
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName)
        {
            if (!knownAxes.Contains(axisName)) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            return Axis(axisName);
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
