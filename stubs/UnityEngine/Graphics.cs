// Part of the stand-in for the Unity engine. Nothing is drawn; a Blit makes its destination the active render texture.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { RenderTexture.active = dest; }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest, mat, -1); }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { RenderTexture.active = dest; }
    }
}
