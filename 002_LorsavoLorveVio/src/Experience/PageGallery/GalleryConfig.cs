using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// The pages of a page gallery.
    /// </summary>
    [XmlRoot("Gallery")]
    public class GalleryConfig
    {
        [XmlElement("Page")]
        public List<Page> Pages = new List<Page>();
    }
}
