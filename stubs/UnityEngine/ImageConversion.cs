// Part of the stand-in for the Unity engine. Encodes and decodes through System.Drawing (libgdiplus on Mono).
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            return Encode(tex, ImageFormat.Jpeg);
        }

        static byte[] Encode(Texture2D tex, ImageFormat format)
        {
            Color32[] pixels = tex.GetPixels32();
            using (var bitmap = new Bitmap(tex.width, tex.height, PixelFormat.Format24bppRgb))
            using (var stream = new MemoryStream())
            {
                for (int y = 0; y < tex.height; y++)
                    for (int x = 0; x < tex.width; x++)
                    {
                        Color32 c = pixels[(tex.height - 1 - y) * tex.width + x];
                        bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(c.r, c.g, c.b));
                    }
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        internal static void Decode(byte[] data, Color32[] pixels, int width, int height)
        {
            using (var stream = new MemoryStream(data))
            using (var bitmap = new Bitmap(stream))
            {
                // Crops an image larger than width by height and leaves pixels outside a smaller
                // one untouched; Unity's LoadImage resizes the texture to the image instead.
                for (int y = 0; y < height && y < bitmap.Height; y++)
                    for (int x = 0; x < width && x < bitmap.Width; x++)
                    {
                        System.Drawing.Color c = bitmap.GetPixel(x, y);
                        pixels[(height - 1 - y) * width + x] = new Color32(c.R, c.G, c.B, c.A);
                    }
            }
        }
    }
}
