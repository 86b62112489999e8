/*
 * Estimates a TextMesh's rendered width from the widest line's summed glyph advances, scaled by
 * characterSize.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Utils.Extensions
{
    public static class TextMeshExtension
    {
        public static float GetWidth(this TextMesh textMesh)
        {
            float width = 0f;

            string[] lines = textMesh.text.Split('\n');
            int[] lineLengths = new int[lines.Length];

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                lineLengths[i] = 0;
                CharacterInfo info;
                foreach (char c in line)
                {
                    // Characters the font returns no info for at this size and style add no width
                    // to their line.
                    if (textMesh.font.GetCharacterInfo(c, out info, textMesh.fontSize, textMesh.fontStyle))
                    {
                        lineLengths[i] += info.advance;
                        if (width < lineLengths[i])
                        {
                            width = lineLengths[i];
                        }
                    }
                }
            }

            // For example, a widest line of 200 advance units with characterSize 0.5 gives 200 *
            // 0.5 * 0.1 = 10.
            return width * textMesh.characterSize * 0.1f;
        }
    }
}
