// Stand-in for Unity's Input and KeyCode (the Unity engine is not here): reads a state that the host sets (keys, buttons, axes, mouse, joysticks).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32, Alpha0 = 48,
        A = 97, D = 100, S = 115, W = 119,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281, F1 = 282,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, JoystickButton0 = 330, JoystickButton2 = 332, JoystickButton3 = 333
    }

    public static class Input
    {
        // Held state, plus what went down / up since the last frame ended.
        sealed class Switches<T>
        {
            readonly HashSet<T> held = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>();

            public void Set(T key, bool pressed)
            {
                if (pressed && held.Add(key)) down.Add(key);
                else if (!pressed && held.Remove(key)) up.Add(key);
            }

            public bool Held(T key) => held.Contains(key);
            public bool Down(T key) => down.Contains(key);
            public bool Up(T key) => up.Contains(key);
            public void Latch() { down.Clear(); up.Clear(); }
            public void Clear() { held.Clear(); Latch(); }
        }

        static readonly Switches<KeyCode> s_keys = new Switches<KeyCode>();
        static readonly Switches<string> s_buttons = new Switches<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static string[] s_joysticks = new string[0];
        static Vector3 s_mousePosition;

        static readonly Dictionary<string, KeyCode> s_keyNames = BuildKeyNames();

        static Dictionary<string, KeyCode> BuildKeyNames()
        {
            // Only these names and the ones generated below resolve. Other names Unity accepts,
            // such as the keypad "[0]" or "caps lock", throw ArgumentException here.
            var d = new Dictionary<string, KeyCode>
            {
                ["backspace"] = KeyCode.Backspace, ["tab"] = KeyCode.Tab, ["return"] = KeyCode.Return, ["pause"] = KeyCode.Pause,
                ["escape"] = KeyCode.Escape, ["space"] = KeyCode.Space, ["delete"] = KeyCode.Delete, ["enter"] = KeyCode.KeypadEnter,
                ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["right"] = KeyCode.RightArrow, ["left"] = KeyCode.LeftArrow,
                ["insert"] = KeyCode.Insert, ["home"] = KeyCode.Home, ["end"] = KeyCode.End, ["page up"] = KeyCode.PageUp, ["page down"] = KeyCode.PageDown,
                ["right shift"] = KeyCode.RightShift, ["left shift"] = KeyCode.LeftShift, ["right ctrl"] = KeyCode.RightControl,
                ["left ctrl"] = KeyCode.LeftControl, ["right alt"] = KeyCode.RightAlt, ["left alt"] = KeyCode.LeftAlt,
            };
            for (int i = 0; i < 26; i++) d[((char)('a' + i)).ToString()] = KeyCode.A + i;
            for (int i = 0; i < 10; i++) d[i.ToString()] = KeyCode.Alpha0 + i;
            for (int i = 0; i < 12; i++) d["f" + (i + 1)] = KeyCode.F1 + i;
            for (int i = 0; i < 7; i++) d["mouse " + i] = KeyCode.Mouse0 + i;
            for (int i = 0; i < 20; i++) d["joystick button " + i] = KeyCode.JoystickButton0 + i;
            return d;
        }

        static KeyCode KeyNamed(string name)
        {
            if (name != null && s_keyNames.TryGetValue(name, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- Unity's API ----

        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float v) ? v : 0f;
        /// <summary>
        /// Gives the stored value unchanged, just as GetAxis does, so neither one smooths. In
        /// Unity, GetAxis applies sensitivity and gravity and only GetAxisRaw skips them. An axis
        /// that was never set reads 0 here, where Unity throws ArgumentException.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        /// <summary>
        /// A button name that was never set reads false here, where Unity throws ArgumentException
        /// for a name not defined in its input settings.
        /// </summary>
        public static bool GetButton(string buttonName) => s_buttons.Held(buttonName);
        public static bool GetButtonUp(string buttonName) => s_buttons.Up(buttonName);

        public static bool GetKey(KeyCode key) => s_keys.Held(key);
        public static bool GetKeyDown(KeyCode key) => s_keys.Down(key);
        public static bool GetKey(string name) => GetKey(KeyNamed(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyNamed(name));

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static Vector3 mousePosition => s_mousePosition;

        public static string[] GetJoystickNames() => s_joysticks.ToArray();

        // ---- host-facing setters: the state holds until set again; Down/Up last until the end of the next frame ----

        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;
        public static void SetButton(string buttonName, bool pressed) => s_buttons.Set(buttonName, pressed);
        public static void SetKey(KeyCode key, bool pressed) => s_keys.Set(key, pressed);
        public static void SetMousePosition(Vector3 position) => s_mousePosition = position;
        public static void SetJoystickNames(params string[] names) => s_joysticks = names?.ToArray() ?? new string[0];

        internal static void EndFrame()
        {
            s_keys.Latch();
            s_buttons.Latch();
        }

        internal static void Reset()
        {
            s_keys.Clear();
            s_buttons.Clear();
            s_axes.Clear();
            s_joysticks = new string[0];
            s_mousePosition = Vector3.zero;
        }
    }
}
