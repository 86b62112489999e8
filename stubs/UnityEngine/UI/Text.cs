// Part of the stand-in for the Unity engine.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        // A line (the text's own lines; no wrapping) is fontSize x lineSpacing high.
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] VerticalWrapMode m_VerticalOverflow;

        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }
        /// <summary>
        /// Unity measures this with the font through a text generator; this stub never reads the
        /// font, so "a\nb" at size 14 gives 2 x 14 x 1 = 28.
        /// </summary>
        public float preferredHeight { get { return m_Text.Length == 0 ? 0f : m_Text.Split('\n').Length * m_FontSize * m_LineSpacing; } }
    }
}
