// Part of the stand-in for the Unity engine. A horizontal slider: pointer down and drag set the
// value from the pointer's x within the rect (in screen pixels).
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                var clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == clamped) return;
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        /// <summary>
        /// Unity's Slider reacts only when it is active and interactable and the left button is
        /// used; this stub updates the value for any press or drag, even when interactable is
        /// false.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { UpdateDrag(eventData); }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData) { UpdateDrag(eventData); }

        void UpdateDrag(PointerEventData eventData)
        {
            var rectTransform = (RectTransform)transform;
            Rect rect = rectTransform.rect;
            if (rect.width <= 0f) return;
            float left = rectTransform.position.x + rect.xMin;
            value = Mathf.Lerp(m_MinValue, m_MaxValue, Mathf.Clamp01((eventData.position.x - left) / rect.width));
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
    }
}
