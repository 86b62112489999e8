// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }
}
