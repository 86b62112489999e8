// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        ARGBFloat = 11
    }
}
