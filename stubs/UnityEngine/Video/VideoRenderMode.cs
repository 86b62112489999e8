// Part of the stand-in for the Unity engine.
namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        CameraFarPlane,
        CameraNearPlane,
        RenderTexture,
        MaterialOverride,
        APIOnly
    }
}
