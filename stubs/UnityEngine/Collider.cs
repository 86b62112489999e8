// Part of the stand-in for the Unity engine. No physics: a collider is only its enabled flag.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
