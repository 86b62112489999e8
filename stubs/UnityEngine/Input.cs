// Part of the stand-in for the Unity engine.
using System.Collections.Generic;

namespace UnityEngine
{
    // The device's touches and mouse, set by the host or a test between frames: SetTouch(fingerId,
    // position) puts a finger down or moves it, EndTouch lifts it, SetMousePosition/SetMouseButton
    // move the mouse and hold or release a button, touchSupported says whether the device has a
    // touch screen (false, a desktop, by default). Each Host.Step turns that state into the frame's
    // touches (Began, Moved, Stationary, then Ended for one frame) and button down/up flags.
    public static class Input
    {
        static readonly List<Touch> fingers = new List<Touch>();
        static readonly List<Touch> touches = new List<Touch>();
        static readonly bool[] held = new bool[3], frameHeld = new bool[3], down = new bool[3], up = new bool[3];
        static Vector2 mouse;

        public static bool touchSupported { get; set; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return frameHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }

        public static void SetTouch(int fingerId, Vector2 position)
        {
            int i = fingers.FindIndex(t => t.fingerId == fingerId);
            var touch = new Touch { fingerId = fingerId, position = position };
            if (i < 0) fingers.Add(touch); else fingers[i] = touch;
        }

        public static void EndTouch(int fingerId) { fingers.RemoveAll(t => t.fingerId == fingerId); }

        public static void SetMousePosition(Vector2 position) { mouse = position; }

        public static void SetMouseButton(int button, bool pressed) { held[button] = pressed; }

        internal static void NextFrame()
        {
            var previous = touches.FindAll(t => t.phase != TouchPhase.Ended);
            touches.Clear();
            foreach (Touch finger in fingers)
            {
                int i = previous.FindIndex(t => t.fingerId == finger.fingerId);
                Touch touch = finger;
                if (i < 0) touch.phase = TouchPhase.Began;
                else
                {
                    touch.deltaPosition = finger.position - previous[i].position;
                    touch.phase = touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                    previous.RemoveAt(i);
                }
                touches.Add(touch);
            }
            foreach (Touch lifted in previous)
            {
                Touch touch = lifted;
                touch.deltaPosition = Vector2.zero;
                touch.phase = TouchPhase.Ended;
                touches.Add(touch);
            }
            for (int b = 0; b < held.Length; b++)
            {
                down[b] = held[b] && !frameHeld[b];
                up[b] = !held[b] && frameHeld[b];
                frameHeld[b] = held[b];
            }
        }

        internal static void Reset()
        {
            fingers.Clear();
            touches.Clear();
            for (int b = 0; b < held.Length; b++) held[b] = frameHeld[b] = down[b] = up[b] = false;
            mouse = Vector2.zero;
            touchSupported = false;
        }
    }
}
