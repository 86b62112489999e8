using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Matrix interpolation.
    /// </summary>
    public static class Matrix4x4Extension
    {
        /// <summary>
        /// Interpolates each element from a to b by t (clamped to 0..1).
        /// </summary>
        public static Matrix4x4 Lerp(Matrix4x4 a, Matrix4x4 b, float t)
        {
            var result = new Matrix4x4();
            for (int i = 0; i < 16; i++)
            {
                result[i] = Mathf.Lerp(a[i], b[i], t);
            }
            return result;
        }
    }
}
