// Part of the stand-in for the Unity engine (settings only, see LayoutGroup).
namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's class also has childControlWidth and childControlHeight, which this stub lacks.
    /// </summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        [SerializeField] bool m_ChildForceExpandWidth = true;
        [SerializeField] bool m_ChildForceExpandHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
    }
}
