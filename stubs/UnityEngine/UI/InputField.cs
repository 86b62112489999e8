// Part of the stand-in for the Unity engine. Setting the text raises onValueChanged; a host or test
// ends an edit as a user does by setting the text and invoking onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged = new OnChangeEvent();
    }
}
