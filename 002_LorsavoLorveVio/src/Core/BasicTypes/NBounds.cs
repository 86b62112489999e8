/*
 * Bounds accumulation with an explicit empty state; center, min and max return Unity's default
 * zero bounds until something is encapsulated.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.BasicTypes
{
    /// <summary>
    /// Axis-aligned bounds that start empty; the first encapsulated bounds set them.
    /// </summary>
    public class NBounds
    {
        private Bounds bounds;

        public bool IsEmpty { get; private set; }

        public Vector3 center { get { return bounds.center; } }

        public Vector3 min { get { return bounds.min; } }

        public Vector3 max { get { return bounds.max; } }

        public NBounds()
        {
            IsEmpty = true;
        }

        public void Encapsulate(Bounds other)
        {
            // Without this case the default Bounds at the origin would be merged in: a unit box at
            // (5,5,5) would stretch min to (0,0,0).
            if (IsEmpty)
            {
                bounds = other;
                IsEmpty = false;
            }
            else
            {
                bounds.Encapsulate(other);
            }
        }

        public void Encapsulate(NBounds other)
        {
            if (!other.IsEmpty)
            {
                Encapsulate(other.bounds);
            }
        }
    }
}
