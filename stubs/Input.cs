// Stand-in of the Unity engine (not Unity itself): Input as src/ reads it. The start presses a button, key,
// touch or mouse button with Press, SetTouch and PressMouse; each is seen for the one frame after. See README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32
    }

    public enum TouchPhase
    {
        Began,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector3 position;
    }

    public static class Input
    {
        static readonly HashSet<object> down = new HashSet<object>();
        static Touch? touch;
        public static Vector3 mousePosition;

        public static void Press(string buttonName)
        {
            down.Add(buttonName);
        }

        public static void Press(KeyCode key)
        {
            down.Add(key);
        }

        public static void PressMouse(int button, bool up)
        {
            down.Add((button, up));
        }

        public static void SetTouch(TouchPhase phase, Vector3 position)
        {
            touch = new Touch { phase = phase, position = position };
        }

        internal static void Clear()
        {
            down.Clear();
            touch = null;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return down.Contains(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down.Contains((button, false));
        }

        public static bool GetMouseButtonUp(int button)
        {
            return down.Contains((button, true));
        }

        public static int touchCount
        {
            get { return touch == null ? 0 : 1; }
        }

        public static Touch GetTouch(int index)
        {
            return touch.Value;
        }
    }
}
