/*
 * Builds textures and sprites from encoded image data (PNG or JPEG).
 */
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
    }
}
