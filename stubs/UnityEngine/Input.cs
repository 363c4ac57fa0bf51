// Stand-in for the Unity engine: Input. Buttons and axes are named by the scripts and mapped to keys
// and the mouse by the start (Unity keeps that table in its Input Manager settings).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        public static readonly Dictionary<string, string> buttons = new Dictionary<string, string>();
        public static readonly Dictionary<string, string[]> axes = new Dictionary<string, string[]>();
        public static Vector3 mousePosition;

        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly HashSet<string> down = new HashSet<string>();
        private static readonly HashSet<string> nextDown = new HashSet<string>();
        private static readonly HashSet<string> nextTapped = new HashSet<string>();
        private static readonly HashSet<string> tapped = new HashSet<string>();

        // The key goes down at the start of the next frame and stays down until released.
        public static void PressKey(string key)
        {
            nextDown.Add(key);
        }

        public static void ReleaseKey(string key)
        {
            held.Remove(key);
        }

        // The key is down for the next frame only.
        public static void TapKey(string key)
        {
            nextDown.Add(key);
            nextTapped.Add(key);
        }

        internal static void BeginFrame()
        {
            foreach (string key in nextDown)
            {
                held.Add(key);
                down.Add(key);
            }
            tapped.UnionWith(nextTapped);
            nextDown.Clear();
            nextTapped.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
            held.ExceptWith(tapped);
            tapped.Clear();
        }

        public static bool GetKeyDown(string key)
        {
            return down.Contains(key);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttons.TryGetValue(buttonName, out string key) && down.Contains(key);
        }

        public static bool GetButton(string buttonName)
        {
            return buttons.TryGetValue(buttonName, out string key) && held.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            if (!axes.TryGetValue(axisName, out string[] keys))
                return 0f;
            return (held.Contains(keys[1]) ? 1f : 0f) - (held.Contains(keys[0]) ? 1f : 0f);
        }
    }
}
