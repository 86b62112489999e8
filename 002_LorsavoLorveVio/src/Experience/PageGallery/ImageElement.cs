namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// An image of a page, by the resource id of its sprite.
    /// </summary>
    public class ImageElement : PageElement
    {
        public string ResourceId;
    }
}
