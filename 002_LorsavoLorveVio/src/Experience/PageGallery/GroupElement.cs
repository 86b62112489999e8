using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// Elements of a page laid out side by side.
    /// </summary>
    public class GroupElement : PageElement
    {
        public float Spacing;

        [XmlArrayItem("Image", typeof(ImageElement))]
        [XmlArrayItem("Text", typeof(TextElement))]
        [XmlArrayItem("Video", typeof(VideoElement))]
        public List<PageElement> Elements = new List<PageElement>();
    }
}
