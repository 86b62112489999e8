// Part of the stand-in for the Unity engine. The content (a child of the view) is dragged by the
// pointer's screen delta (a canvas of scale 1) and keeps moving by its velocity with inertia after
// the drag; movement types (elastic, clamped) are not modelled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's ScrollRect also has an onValueChanged event that fires when the content moves; this
    /// stub has none.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;

        Vector2 pointerStart;
        Vector3 contentStart;
        Vector3 prevPosition;
        bool dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public Vector2 velocity { get; set; }

        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        public float horizontalNormalizedPosition
        {
            get
            {
                float hidden = m_Content.rect.width - viewRect.rect.width;
                float contentMin = m_Content.localPosition.x + m_Content.rect.xMin;
                if (hidden <= 0f) return viewRect.rect.xMin > contentMin ? 1f : 0f;
                return (viewRect.rect.xMin - contentMin) / hidden;
            }
            set
            {
                float hidden = m_Content.rect.width - viewRect.rect.width;
                float contentMin = m_Content.localPosition.x + m_Content.rect.xMin;
                Vector3 position = m_Content.localPosition;
                position.x += viewRect.rect.xMin - value * hidden - contentMin;
                m_Content.localPosition = position;
            }
        }

        public void StopMovement() { velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Unity's ScrollRect ignores drags with any button but the left one; this stub starts
            // a drag for any button.
            if (!IsActive()) return;
            pointerStart = eventData.position;
            contentStart = m_Content.localPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive()) return;
            Vector2 delta = eventData.position - pointerStart;
            Vector3 position = contentStart;
            if (m_Horizontal) position.x += delta.x;
            if (m_Vertical) position.y += delta.y;
            m_Content.localPosition = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (dragging && dt > 0f)
            {
                Vector2 newVelocity = (m_Content.localPosition - prevPosition) / dt;
                velocity = Vector2.Lerp(velocity, newVelocity, dt * 10f);
            }
            else if (!dragging && velocity != Vector2.zero)
            {
                Vector2 v = m_Inertia ? velocity * Mathf.Pow(m_DecelerationRate, dt) : Vector2.zero;
                if (Mathf.Abs(v.x) < 1f) v.x = 0f;
                if (Mathf.Abs(v.y) < 1f) v.y = 0f;
                m_Content.localPosition += (Vector3)(v * dt);
                velocity = v;
            }
            prevPosition = m_Content.localPosition;
        }
    }
}
