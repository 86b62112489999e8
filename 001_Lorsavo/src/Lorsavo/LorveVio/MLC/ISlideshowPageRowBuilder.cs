using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// This defines the interface to create a MLC SlideshowPageRow instance.
    /// </summary>
    public interface ISlideshowPageRowBuilder
    {
        /// <summary>
        /// Creates the MLC SlideshowPageRow instance.
        /// </summary>
        /// <param name="parent">Transform parent gameObject</param>
        void CreateRow(Transform parent);

        /// <summary>
        /// Gets the child transform.
        /// </summary>
        /// <param name="parent">The parent.</param>
        Transform GetChildTransform(Transform parent);

        /// <summary>
        /// Destroys the row.
        /// </summary>
        void DestroyRow(Transform parent);
    }
}
