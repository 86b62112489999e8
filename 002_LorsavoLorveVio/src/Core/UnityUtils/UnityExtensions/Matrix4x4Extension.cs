using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Values read from a perspective projection matrix.
    /// </summary>
    public static class Matrix4x4Extension
    {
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
