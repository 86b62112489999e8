using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// This defines the interface to create MLC SlideshowPageItem instance.
    /// </summary>
    public interface ISlideshowPageItemBuilder
    {
        /// <summary>
        /// Creates the SlideshowPageItem instance.
        /// </summary>
        /// <param name="parent">Transform parent gameObject</param>
        void CreateItem(Transform parent);

        /// <summary>
        /// Gets the child transform.
        /// </summary>
        /// <param name="parent">The parent.</param>
        Transform GetChildTransform(Transform parent);

        /// <summary>
        /// Updates the item.
        /// </summary>
        void UpdateItem();

        /// <summary>
        /// Destroys the item.
        /// </summary>
        void DestroyItem(Transform parent);

    }
}
