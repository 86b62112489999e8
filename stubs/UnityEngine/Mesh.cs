// Part of the stand-in for the Unity engine. A mesh is only its local bounds here.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
