using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{

    /// <summary>
    /// This defines the interface to create a MLC MLFWPage instance.
    /// </summary>
    public interface ISlideshowPageBuilder
    {

        /// <summary>
        /// Creates the MLFWPage instance.
        /// </summary>
        /// <param name="parent">Transform parent gameObject</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIncompleteTemplate">page is in complete template</param>
        void CreatePage(Transform parent, Vector2 pageSize, GameObject pageIncompleteTemplate);

        /// <summary>
        /// Gets the child transform.
        /// </summary>
        /// <param name="parent">The parent.</param>
        Transform GetChildTransform(Transform parent);

        /// <summary>
        /// Destroys the page.
        /// </summary>
        void DestroyPage(Transform parent);

        /// <summary>
        /// Sets the status of page complete.
        /// </summary>
        /// <param name="complete">complete status</param>
        void SetPageComplete(bool complete);

        /// <summary>
        /// Enables the loading animation.
        /// </summary>
        /// <param name="isEnable">if set to <c>true</c> [is enable].</param>
        void EnableLoadingAnimation(bool isEnable);
    }
}
