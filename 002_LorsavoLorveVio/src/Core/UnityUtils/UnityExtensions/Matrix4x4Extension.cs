using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Interpolation of matrices, and values read from a perspective projection matrix.
    /// </summary>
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

        /// <summary>
        /// The aspect ratio (width / height) of the frustum.
        /// </summary>
        public static float ComputeAspectRatio(this Matrix4x4 projectionMatrix)
        {
            return projectionMatrix.m11 / projectionMatrix.m00;
        }

        /// <summary>
        /// The vertical field of view in degrees.
        /// </summary>
        public static float ComputeFieldOfView(this Matrix4x4 projectionMatrix)
        {
            return 2f * Mathf.Atan(1f / projectionMatrix.m11) * Mathf.Rad2Deg;
        }
    }
}
