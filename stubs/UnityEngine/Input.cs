// Stand-in for the Unity engine's Input (no Unity here): the state the host feeds in; edges last one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    // The keys the game reads (mouse button n is Mouse0 + n).
    public enum KeyCode { Escape = 27, Mouse0 = 323 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), once = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // Host side. A key held down or let go; the Down/Up edge shows until the frame ends.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? held.Add(key) : held.Remove(key)) (pressed ? down : up).Add(key);
        }
        // Down for this frame, up the next.
        public static void PressKey(KeyCode key) { SetKey(key, true); once.Add(key); }
        public static void SetMouse(Vector3 position, bool pressed, int button = 0) { mousePosition = position; SetKey(KeyCode.Mouse0 + button, pressed); }
        // The touches of this frame; a Moved touch without a delta gets it from the same finger's last position.
        // As in Unity, the first touch also drives the mouse (position and button 0).
        public static void SetTouches(params Touch[] touches)
        {
            for (int i = 0; i < touches.Length; i++)
                if (touches[i].phase == TouchPhase.Moved && touches[i].deltaPosition == Vector2.zero)
                    foreach (var old in current.Where(o => o.fingerId == touches[i].fingerId)) touches[i].deltaPosition = touches[i].position - old.position;
            current = (Touch[])touches.Clone();
            if (current.Length > 0) SetMouse(current[0].position, current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled);
        }
        // Called by Host at the end of each frame: edges clear, pressed keys go up, touches go on as Stationary, ended ones leave.
        public static void EndFrame()
        {
            down.Clear(); up.Clear();
            foreach (var k in once) SetKey(k, false);
            once.Clear();
            current = current.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
        }
        // Clears all input (Host.Reset).
        public static void ResetInput() { held.Clear(); down.Clear(); up.Clear(); once.Clear(); current = new Touch[0]; mousePosition = Vector3.zero; }
    }
}
