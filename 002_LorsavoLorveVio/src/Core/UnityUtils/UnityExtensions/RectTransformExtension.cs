using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Sizes of a rect transform with its scale applied.
    /// </summary>
    public static class RectTransformExtension
    {
        /// <summary>
        /// The size of the rect scaled by its own local scale.
        /// </summary>
        public static Vector2 GetSizeDeltaScaled(this RectTransform rectTransform)
        {
            return Vector2.Scale(rectTransform.sizeDelta, rectTransform.localScale);
        }

        /// <summary>
        /// The size of the rect on screen, in pixels: scaled by the scale of it and its parents (the canvas scale).
        /// </summary>
        public static Vector2 GetSizeInPixels(this RectTransform rectTransform)
        {
            return Vector2.Scale(rectTransform.rect.size, rectTransform.lossyScale);
        }
    }
}
