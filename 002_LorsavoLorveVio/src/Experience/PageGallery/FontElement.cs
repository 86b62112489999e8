using UnityEngine;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// The font of a text element; what is left unset comes from the layout builder's font style.
    /// </summary>
    public class FontElement
    {
        public string FontType;
        public int? FontSize;
        public float? LineSpacing;
        public TextAnchor? Alignment;
    }
}
