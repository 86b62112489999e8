// Part of the stand-in for the Unity engine. The IMGUI event being processed (set by the host around OnGUI calls).
namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 mousePosition { get; set; }
    }
}
