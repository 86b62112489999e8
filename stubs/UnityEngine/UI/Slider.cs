// Part of the stand-in for the Unity engine.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        public float value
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

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
    }
}
