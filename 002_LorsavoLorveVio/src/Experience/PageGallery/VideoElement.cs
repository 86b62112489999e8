namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// A video of a page, by the resource id of its video and of the sprite shown before it plays.
    /// </summary>
    public class VideoElement : PageElement
    {
        public string ResourceId;
        public string FirstFrameId;
        public float Volume = 1f;
    }
}
