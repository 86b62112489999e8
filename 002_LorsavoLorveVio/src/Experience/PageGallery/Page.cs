using System.Collections.Generic;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// A page of elements laid out top to bottom: its scale, pivot, padding (left, right, top,
    /// bottom) and the spacing between its elements.
    /// </summary>
    [XmlRoot("Page")]
    public class Page
    {
        public float Scale = 1f;
        public Vector2Xml Pivot = new Vector2Xml(new Vector2(0.5f, 1f));
        public PaddingXml Padding = new PaddingXml();
        public float Spacing;

        [XmlArrayItem("Image", typeof(ImageElement))]
        [XmlArrayItem("Text", typeof(TextElement))]
        [XmlArrayItem("Video", typeof(VideoElement))]
        [XmlArrayItem("Group", typeof(GroupElement))]
        public List<PageElement> Elements = new List<PageElement>();
    }
}
