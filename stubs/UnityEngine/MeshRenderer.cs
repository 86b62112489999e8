// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
