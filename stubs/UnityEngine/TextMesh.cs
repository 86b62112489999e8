// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float characterSize = 1f;
    }
}
