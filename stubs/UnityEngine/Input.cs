// Stand-in for the Unity engine: Input, fed by the start program between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, Space = 32, A = 97, C = 99, D = 100, F = 102, G = 103, S = 115, T = 116, U = 117, W = 119, Z = 122,
        Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public int fingerId { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        /// <summary>
        /// Always the identity rotation in this stub, whereas Unity reports the attitude measured
        /// by the device's gyroscope.
        /// </summary>
        public Quaternion attitude { get { return Quaternion.identity; } }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 lastMouse;
        static Vector2? finger; // a second touch, down while button 0 is held
        static Vector2 lastFinger;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static Gyroscope gyro { get; } = new Gyroscope();

        // ---- feed (start program) ----
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (buttons[button] == pressed) return;
            buttons[button] = pressed;
            if (pressed) buttonsDown[button] = true; else buttonsUp[button] = true;
        }
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (held.Contains(key) == pressed) return;
            if (pressed) { held.Add(key); down.Add(key); } else { held.Remove(key); up.Add(key); }
        }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetScroll(float y) { mouseScrollDelta = new Vector2(0f, y); }
        public static void SetSecondTouch(Vector2? position) { if (finger == null && position != null) lastFinger = position.Value; finger = position; }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            for (int i = 0; i < 3; i++) buttonsDown[i] = buttonsUp[i] = false;
            mouseScrollDelta = Vector2.zero;
            lastMouse = mousePosition;
            lastFinger = finger ?? lastFinger;
        }

        // ---- read (game) ----
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// A name that matches no key gives false here, whereas Unity throws an ArgumentException
        /// for a key name it does not know.
        /// </summary>
        public static bool GetKeyDown(string name) { foreach (KeyCode k in down) if (KeyName(k) == name) return true; return false; }

        // Unity's key names: "a", "space", "escape", "[4]" for the keypad.
        static string KeyName(KeyCode k)
        {
            string n = k.ToString();
            return n.StartsWith("Keypad") ? "[" + n.Substring(6) + "]" : n.ToLowerInvariant();
        }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool anyKeyDown { get { return down.Count > 0 || buttonsDown[0] || buttonsDown[1] || buttonsDown[2]; } }

        // Mouse axes follow the pointer's movement in the frame; the others are set by the feed.
        public static float GetAxis(string axisName)
        {
            float v;
            if (axes.TryGetValue(axisName, out v)) return v;
            if (axisName == "Mouse X") return (mousePosition.x - lastMouse.x) * 0.1f;
            if (axisName == "Mouse Y") return (mousePosition.y - lastMouse.y) * 0.1f;
            if (axisName == "Mouse ScrollWheel") return mouseScrollDelta.y * 0.1f;
            // An axis that is neither fed nor one of the three mouse axes gives 0 here, whereas
            // Unity throws an ArgumentException for an axis that is not set up in its Input
            // Manager.
            return 0f;
        }

        // One touch follows the mouse while button 0 is held, and in the frame it is released; a
        // second one is where the feed puts it meanwhile.
        public static int touchCount { get { return buttons[0] || buttonsUp[0] ? (finger != null ? 2 : 1) : 0; } }
        /// <summary>
        /// Touches here are made from mouse button 0 and the fed second position, whereas Unity
        /// reads touches from the device's touch input rather than from the mouse.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            if (index >= touchCount) throw new System.ArgumentException("Index out of bounds.");
            if (index == 1)
                return new Touch { position = finger.Value, deltaPosition = finger.Value - lastFinger, fingerId = 1, phase = finger.Value == lastFinger ? TouchPhase.Stationary : TouchPhase.Moved };
            Vector2 delta = new Vector2(mousePosition.x - lastMouse.x, mousePosition.y - lastMouse.y);
            TouchPhase phase = buttonsDown[0] ? TouchPhase.Began : buttonsUp[0] ? TouchPhase.Ended : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            return new Touch { position = new Vector2(mousePosition.x, mousePosition.y), deltaPosition = buttonsDown[0] ? Vector2.zero : delta, fingerId = 0, phase = phase };
        }
    }
}
