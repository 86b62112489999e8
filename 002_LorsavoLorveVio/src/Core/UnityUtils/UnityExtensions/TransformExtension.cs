using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Rotations of a transform towards another.
    /// </summary>
    public static class TransformExtension
    {
        /// <summary>
        /// The rotation that faces the transform to the target: looking away from the target's position when
        /// usePosition is set, else parallel to the target's view (the target's forward and up).
        /// </summary>
        public static Quaternion LookAtRotation(this Transform transform, Transform target, bool usePosition)
        {
            var forward = usePosition ? transform.position - target.position : target.forward;
            return Quaternion.LookRotation(forward, target.up);
        }
    }
}
