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
        /// <summary>Presses or releases a key; GetKeyDown and GetMouseButtonDown/Up see the change during the next frame only.</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown == held.Contains(key)) return;
            if (isDown) { held.Add(key); down.Add(key); } else { held.Remove(key); up.Add(key); }
        }
        /// <summary>Mouse button n is KeyCode.Mouse0 + n.</summary>
        public static void SetMouseButton(int button, bool isDown) => SetKey(KeyCode.Mouse0 + button, isDown);
        /// <summary>Moves the pointer; "Mouse X"/"Mouse Y" get the move (× 0.1) for this frame.</summary>
        public static void SetMousePosition(Vector3 position)
        {
            axes["Mouse X"] = Axis("Mouse X") + (position.x - mouse.x) * 0.1f;
            axes["Mouse Y"] = Axis("Mouse Y") + (position.y - mouse.y) * 0.1f;
            mouse = position;
        }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            axes.Remove("Mouse X"); axes.Remove("Mouse Y"); axes.Remove("Mouse ScrollWheel");
        }
        internal static void Reset() { held.Clear(); EndFrame(); axes.Clear(); mouse = Vector3.zero; }
        static float Axis(string n) => axes.TryGetValue(n, out float v) ? v : 0f;

        // ---- game side ----
        public static Vector3 mousePosition => mouse;
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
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
        None = 0, Return = 13, Escape = 27, Space = 32,
        A = 97, D = 100, S = 115, W = 119,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323,
    }
}
