// Stands in for UnityEngine.Input: reads the key, axis, button and mouse state that the host or a test sets (StubEngine).
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pulses = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector3 mousePos;
        internal static Vector2 scroll;
        internal static string[] joysticks = new string[0];

        internal static void SetKey(KeyCode k, bool on)
        {
            if (on && held.Add(k)) down.Add(k);
            else if (!on && held.Remove(k)) up.Add(k);
        }
        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            foreach (var k in pulses) SetKey(k, false);
            pulses.Clear();
        }
        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); pulses.Clear(); axes.Clear();
            mousePos = Vector3.zero; scroll = Vector2.zero; joysticks = new string[0];
        }
        // Unity's key names: "a", "space", "left shift", "joystick 1 button 0", "joystick button 3", "mouse 0"...
        static KeyCode Parse(string name)
        {
            var n = name.Trim().ToLowerInvariant();
            if (n.StartsWith("joystick "))
            {
                var parts = n.Split(' ');
                n = parts[1] == "button" ? "joystickbutton" + parts[2] : "joystick" + parts[1] + "button" + parts[3];
            }
            else if (n.StartsWith("mouse ")) n = "mouse" + n.Substring(6);
            else if (n.Length == 1 && char.IsDigit(n[0])) n = "alpha" + n;
            else if (n == "enter") n = "return";
            else if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
            KeyCode k;
            if (Enum.TryParse(n.Replace(" ", ""), true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
        /// <summary>
        /// An axis that the host or test never set reads as 0 here, whereas Unity throws an
        /// ArgumentException for an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get { return mousePos; } }
        public static Vector2 mouseScrollDelta { get { return scroll; } }
        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }
    }
}
