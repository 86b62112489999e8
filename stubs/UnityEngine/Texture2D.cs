// Part of the stand-in for the Unity engine. Keeps its pixels (row by row from the bottom, as Unity); Apply uploads nothing.
namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            base.width = width;
            base.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new UnityException("SetPixels called with invalid number of pixels in the array");
            colors.CopyTo(pixels, 0);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void Apply() { }
    }
}
