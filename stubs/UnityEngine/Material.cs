// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
    }
}
