// Part of the stand-in for the Unity engine: a font holds the glyph infos set in characterInfo
// (no font file is rasterized).
namespace UnityEngine
{
    public class Font : Object
    {
        public CharacterInfo[] characterInfo = new CharacterInfo[0];

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            foreach (var candidate in characterInfo)
            {
                if (candidate.index == ch && (candidate.size == 0 || candidate.size == size) && candidate.style == style)
                {
                    info = candidate;
                    return true;
                }
            }

            info = default(CharacterInfo);
            return false;
        }
    }
}
