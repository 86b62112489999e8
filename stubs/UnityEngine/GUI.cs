// Part of the stand-in for the Unity engine. Immediate-mode controls draw nothing: each control drawn
// notes its text (Host.SendGUIEvent hands them back), and a button is clicked by a MouseUp event
// inside its rect (GUI coordinates: from the top-left of the screen).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> drawn = new List<string>();

        public static bool Button(Rect position, string text)
        {
            drawn.Add(text);
            Event e = Event.current;
            return e != null && e.type == EventType.MouseUp && position.Contains(e.mousePosition);
        }

        public static void Label(Rect position, string text)
        {
            drawn.Add(text);
        }
    }
}
