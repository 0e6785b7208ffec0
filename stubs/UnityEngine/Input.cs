// Stand-in for Unity's Input: touches are fed by the host (examples/Play) through Press/Move/Lift; there is no mouse or keyboard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Space = 32, A = 97, D = 100, F = 102, Q = 113, S = 115, W = 119, Escape = 27, Mouse0 = 323 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> active = new List<Touch>();

        public static int touchCount => active.Count;
        public static Touch[] touches => active.ToArray();
        public static Touch GetTouch(int index) => active[index];
        public static Vector3 mousePosition => active.Count > 0 ? (Vector3)active[0].position : Vector3.zero;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static float GetAxis(string name) => 0f;

        /// <summary>Host: a finger touches the screen; returns its index in Input.touches.</summary>
        public static int Press(int fingerId, Vector2 position)
        {
            active.RemoveAll(t => t.fingerId == fingerId);
            active.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began, tapCount = 1 });
            return active.Count - 1;
        }

        /// <summary>Host: a finger moves.</summary>
        public static void Move(int fingerId, Vector2 position)
        {
            int i = active.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            var t = active[i];
            t.deltaPosition = position - t.position;
            t.position = position;
            t.phase = TouchPhase.Moved;
            active[i] = t;
        }

        /// <summary>Host: a finger leaves the screen.</summary>
        public static void Lift(int fingerId) => active.RemoveAll(t => t.fingerId == fingerId);

        /// <summary>Host: the index of a finger in Input.touches, or -1.</summary>
        public static int IndexOf(int fingerId) => active.FindIndex(t => t.fingerId == fingerId);
    }
}
