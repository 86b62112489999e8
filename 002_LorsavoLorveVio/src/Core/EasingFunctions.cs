/*
 * Maps a linear animation position to an eased one along quadratic or cubic curves that speed up
 * at the start, slow down at the end, or both.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core
{
    /// <summary>
    /// Easing of a 0 to 1 animation position.
    /// </summary>
    public static class EasingFunctions
    {
        public enum EasingType
        {
            Linear,
            EaseInQuad,
            EaseOutQuad,
            EaseInOutQuad,
            EaseInCubic,
            EaseOutCubic,
            EaseInOutCubic
        }

        /// <summary>
        /// Eases t (clamped to 0..1); every type maps 0 to 0 and 1 to 1.
        /// </summary>
        public static float Ease(float t, EasingType type)
        {
            t = Mathf.Clamp01(t);
            switch (type)
            {
                case EasingType.EaseInQuad:
                    return t * t;
                case EasingType.EaseOutQuad:
                    return t * (2f - t);
                case EasingType.EaseInOutQuad:
                    // Two half-parabolas meet at 0.5: t=0.25 gives 0.125, and t=0.75 gives -1 +
                    // 2.5*0.75 = 0.875, symmetric about the midpoint.
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case EasingType.EaseInCubic:
                    return t * t * t;
                case EasingType.EaseOutCubic:
                    return 1f - Mathf.Pow(1f - t, 3f);
                case EasingType.EaseInOutCubic:
                    // Cubic halves: t=0.25 gives 4*0.015625 = 0.0625, and t=0.75 gives 1 - 0.5^3/2
                    // = 0.9375.
                    return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                default:
                    // Linear, and any EasingType value with no case, returns the clamped t
                    // unchanged.
                    return t;
            }
        }
    }
}
