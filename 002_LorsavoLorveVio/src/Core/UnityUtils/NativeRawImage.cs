using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    /// <summary>
    /// A raw image that knows the size of the texture it shows; SetTextureSize with setNativeSize
    /// also sizes the rect to it.
    /// </summary>
    public class NativeRawImage : RawImage
    {
        public Dimension2i TextureSize { get; private set; }

        public void SetTextureSize(Dimension2i size, bool setNativeSize)
        {
            TextureSize = size;
            if (setNativeSize)
            {
                rectTransform.sizeDelta = new Vector2(size.Width, size.Height);
            }
        }
    }
}
