// Part of the stand-in for the Unity engine. Anchors are not modelled yet: the rect is sizeDelta
// placed around the pivot, and the anchored position is the local position, as with anchors at the
// centre of a parent whose pivot is its centre.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta;
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set
            {
                if (m_SizeDelta == value) return;
                m_SizeDelta = value;
                // A changed size is reported to the object's active behaviours, as Unity does.
                if (gameObject != null)
                    foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
                        if (b.isActiveAndEnabled) Messages.Send(b, "OnRectTransformDimensionsChange");
            }
        }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Rect rect { get { return new Rect(-Vector2.Scale(m_Pivot, m_SizeDelta), m_SizeDelta); } }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // The lower-left corner relative to the anchors; setting it moves that corner only, as in Unity.
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
    }
}
