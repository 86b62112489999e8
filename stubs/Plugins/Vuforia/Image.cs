// Part of the stand-in for the Vuforia AR camera SDK. An image of the SDK, here given by the host as pixels.
using UnityEngine;

namespace Vuforia
{
    public class Image
    {
        readonly Color32[] pixels;

        public Image(int width, int height, Color32[] pixels)
        {
            Width = width;
            Height = height;
            this.pixels = pixels;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public void CopyToTexture(Texture2D texture)
        {
            texture.width = Width;
            texture.height = Height;
            texture.SetPixels32(pixels);
        }
    }
}
