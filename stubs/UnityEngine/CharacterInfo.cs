// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
    }
}
