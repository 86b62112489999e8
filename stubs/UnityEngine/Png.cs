// Part of the stand-in for the Unity engine: encodes PNG files (Texture2D.EncodeToPNG) and the blank
// (black, opaque) placeholder of ScreenCapture, since nothing is rendered.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class Png
    {
        static uint[] crcTable;

        // A black, opaque image: the placeholder of a screen capture.
        internal static byte[] Blank(int width, int height)
        {
            var rgba = new byte[width * height * 4];
            for (int i = 3; i < rgba.Length; i += 4) rgba[i] = 255;
            return Encode(width, height, rgba);
        }

        // 8-bit RGBA pixels, rows from the top.
        internal static byte[] Encode(int width, int height, byte[] rgba)
        {
            var raw = new MemoryStream();
            uint a = 1, b = 0;
            using (var deflate = new DeflateStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + 4 * width];
                for (int y = 0; y < height; y++)
                {
                    System.Array.Copy(rgba, y * 4 * width, row, 1, 4 * width);
                    deflate.Write(row, 0, row.Length);
                    foreach (byte x in row)
                    {
                        a = (a + x) % 65521;
                        b = (b + a) % 65521;
                    }
                }
            }
            // zlib wrapper: header, deflate data, Adler-32 of the rows.
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            raw.WriteTo(zlib);
            WriteUInt(zlib, (b << 16) | a);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", zlib.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteUInt(s, (uint)data.Length);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in typeBytes) crc = Crc(crc, x);
            foreach (byte x in data) crc = Crc(crc, x);
            WriteUInt(s, crc ^ 0xFFFFFFFF);
        }

        static uint Crc(uint crc, byte x)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            return crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }
    }
}
