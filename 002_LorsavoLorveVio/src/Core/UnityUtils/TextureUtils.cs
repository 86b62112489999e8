/*
 * Builds textures and sprites from encoded image data (PNG or JPEG), and crops a texture to RGB24.
 */
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public static class TextureUtils
    {
        public static Texture2D CreateTexture(string nameOrPath, byte[] data)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(data);
            texture.name = nameOrPath;
            return texture;
        }

        public static Sprite CreateSprite(string nameOrPath, byte[] data)
        {
            var sprite = GetSprite(CreateTexture(nameOrPath, data));
            sprite.name = nameOrPath;
            return sprite;
        }

        // A sprite over the whole texture, pivot in its centre.
        public static Sprite GetSprite(Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        // The part of the texture that a frame mapping (offset and scale in texture coordinates of an
        // image of the given size) shows, as an RGB24 texture; a negative scale flips that axis.
        public static Texture2D GetRGB24Texture(Texture2D tex, Dimension2i imgsize, Vector2 scale, Vector2 offset)
        {
            int width = Mathf.RoundToInt(Mathf.Abs(scale.x) * imgsize.Width);
            int height = Mathf.RoundToInt(Mathf.Abs(scale.y) * imgsize.Height);
            float startX = offset.x * imgsize.Width;
            float startY = offset.y * imgsize.Height;
            Color[] source = tex.GetPixels();
            var pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                int sourceY = Mathf.Clamp(Mathf.FloorToInt(startY + (y + 0.5f) * Mathf.Sign(scale.y)), 0, tex.height - 1);
                for (int x = 0; x < width; x++)
                {
                    int sourceX = Mathf.Clamp(Mathf.FloorToInt(startX + (x + 0.5f) * Mathf.Sign(scale.x)), 0, tex.width - 1);
                    pixels[y * width + x] = source[sourceY * tex.width + sourceX];
                }
            }
            var result = new Texture2D(width, height, TextureFormat.RGB24, false);
            result.SetPixels(pixels);
            result.Apply();
            return result;
        }
    }
}
