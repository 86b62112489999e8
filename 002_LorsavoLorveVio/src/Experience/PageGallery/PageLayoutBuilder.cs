using UnityEngine;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// Builds the objects of a page from its elements and their loaded resources.
    /// </summary>
    public abstract class PageLayoutBuilder : MonoBehaviour
    {
        public abstract RectTransform CreatePage(PageResourceLoader resourceLoader, Page page, int pageNumber);
    }
}
