// Part of the stand-in for the Unity engine. Keeps its pixels (row by row from the bottom, as Unity); Apply uploads nothing.
// LoadImage reads the size from a PNG or JPEG header, keeps the encoded bytes and decodes the pixels (System.Drawing).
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
        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge here; Unity follows the
        /// texture's wrap mode, so a repeating texture wraps them.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color32[] GetPixels32()
        {
            var result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            var converted = new Color[colors.Length];
            for (int i = 0; i < colors.Length; i++) converted[i] = colors[i];
            SetPixels(converted);
        }

        public void Apply() { }

        internal byte[] data;

        public void LoadRawTextureData(byte[] data)
        {
            // The bytes are only kept and the pixels stay as they were; Unity reads them into the
            // pixels and throws on data too short for the size and format.
            this.data = data;
        }

        // As Unity: PNG or JPEG data replaces size and format; other data leaves an 8x8 texture and returns false.
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = BigEndian(data, 16, 4);
                h = BigEndian(data, 20, 4);
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
                {
                    byte marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = BigEndian(data, i + 5, 2);
                        w = BigEndian(data, i + 7, 2);
                        break;
                    }
                }
            }
            if (w <= 0 || h <= 0)
            {
                w = 8;
                h = 8;
                data = null;
            }
            width = w;
            height = h;
            pixels = new Color[w * h];
            if (data == null) return false;
            var decoded = new Color32[w * h];
            ImageConversion.Decode(data, decoded, w, h);
            for (int i = 0; i < decoded.Length; i++) pixels[i] = decoded[i];
            format = TextureFormat.RGBA32;
            this.data = data;
            return true;
        }

        static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }

        // A texture loaded from PNG data gives that data back; any other is encoded from its pixels.
        public byte[] EncodeToPNG()
        {
            // Pixel changes made after loading don't reach this result, whereas Unity always
            // encodes the current pixels.
            if (data != null && data.Length >= 8 && data[0] == 0x89 && data[1] == 'P') return (byte[])data.Clone();
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            return Png.Encode(width, height, rgba);
        }
    }
}
