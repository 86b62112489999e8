/*
 * Builds textures and sprites from PVR (version 3) files holding PVRTC data: the header gives the
 * size and pixel format, the rest is handed to the texture as raw data.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public static class PVRTextureUtil
    {
        /// <summary>
        /// Fixed header length in bytes. The last field read, at offset 48, ends exactly here, so
        /// the length check covers every header read.
        /// </summary>
        private const int HeaderSize = 52;

        /// <summary>
        /// Checks only the extension, case-insensitively; null gives false and the content is never
        /// inspected.
        /// </summary>
        public static bool IsPVRTexture(string pathOrUrl)
        {
            return pathOrUrl != null && pathOrUrl.EndsWith(".pvr", StringComparison.OrdinalIgnoreCase);
        }

        public static Texture2D CreateTexture(byte[] data)
        {
            // Rejects null data, data shorter than the header, and a wrong leading 32-bit magic
            // value before any other field is read.
            if (data == null || data.Length < HeaderSize || BitConverter.ToUInt32(data, 0) != 0x03525650)
            {
                throw new ArgumentException("No PVR v3 texture data");
            }

            // Indexed by the pixel format value: 0 to 3 pick these PVRTC formats in order, and any
            // larger value falls back to RGBA32.
            TextureFormat[] formats = { TextureFormat.PVRTC_RGB2, TextureFormat.PVRTC_RGBA2, TextureFormat.PVRTC_RGB4, TextureFormat.PVRTC_RGBA4 };
            ulong pixelFormat = BitConverter.ToUInt64(data, 8);
            int height = (int)BitConverter.ToUInt32(data, 24);
            int width = (int)BitConverter.ToUInt32(data, 28);
            int mipMaps = (int)BitConverter.ToUInt32(data, 44);
            // Pixel data starts after the header plus the byte count stored at offset 48; for
            // example, a stored 15 gives a dataStart of 67.
            int dataStart = HeaderSize + (int)BitConverter.ToUInt32(data, 48);

            // More than one mip level turns on mipmaps for the new texture.
            var texture = new Texture2D(width, height, pixelFormat < 4 ? formats[pixelFormat] : TextureFormat.RGBA32, mipMaps > 1);
            // Everything from dataStart to the end, including any mip levels, is passed on as raw
            // data; a dataStart past the array length gives a negative size, which throws.
            var raw = new byte[data.Length - dataStart];
            Array.Copy(data, dataStart, raw, 0, raw.Length);
            texture.LoadRawTextureData(raw);
            return texture;
        }

        /// <summary>
        /// Goes through CreateTexture, so the same argument checks and exceptions apply.
        /// </summary>
        public static Sprite CreateSprite(byte[] data)
        {
            return TextureUtils.GetSprite(CreateTexture(data));
        }
    }
}
