// Part of the stand-in for the Unity engine.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get; set; }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }
}
