using UnityEngine;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// Holds the gallery of a page; its config is registered for its GameObject before it is activated.
    /// </summary>
    public class GalleryPageProvider : MonoBehaviour
    {
    }
}
