using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    public static class Matrix4x4Extension
    {
        /// <summary>
        /// Interpolates every element from a (t = 0) to b (t = 1).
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
