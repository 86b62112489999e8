// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public bool SetPass(int pass) { return true; }
    }
}
