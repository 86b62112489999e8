// Part of the stand-in for the Unity engine.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
