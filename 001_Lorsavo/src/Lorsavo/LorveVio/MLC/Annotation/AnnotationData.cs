using System.Collections.Generic;
using Lorsavo.LorveVio.MLC.Annotation.TextBoxManager;

namespace Lorsavo.LorveVio.MLC.Annotation
{
    /// <summary>
    /// What is drawn on an annotated screen: its lines and text boxes.
    /// </summary>
    public class AnnotationData
    {
        public List<AnnotationLine> Lines { get; set; }
        public List<TextBoxData> TextBoxes { get; set; }
    }
}
