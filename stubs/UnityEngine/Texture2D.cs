// Part of the stand-in for the Unity engine. Images are not decoded to pixels: LoadImage reads the
// size from a PNG or JPEG header and keeps the encoded bytes. SetPixels/GetPixels keep a pixel array
// (row by row from the bottom, as Unity); Apply uploads nothing.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        internal byte[] data;

        public void LoadRawTextureData(byte[] data)
        {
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
                width = 8;
                height = 8;
                return false;
            }
            width = w;
            height = h;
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
    
        Color[] pixels;

        Color[] Pixels
        {
            get
            {
                if (pixels == null || pixels.Length != width * height) pixels = new Color[width * height];
                return pixels;
            }
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != Pixels.Length) throw new UnityException("SetPixels called with invalid number of pixels in the array");
            colors.CopyTo(pixels, 0);
        }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void Apply() { }

        // A texture loaded from PNG data gives that data back; any other is encoded from its pixels.
        public byte[] EncodeToPNG()
        {
            if (data != null && data.Length >= 8 && data[0] == 0x89 && data[1] == 'P') return (byte[])data.Clone();
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = Pixels[(height - 1 - y) * width + x];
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
