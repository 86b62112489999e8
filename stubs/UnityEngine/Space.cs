// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
