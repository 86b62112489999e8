/*
 * Converts a RectCorner to a normalized pivot where (0,0) is the lower-left corner and (1,1) the
 * upper-right.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.BasicTypes
{
    public class RectCornerUtils
    {
        public RectCornerUtils()
        {
        }

        public static Vector2 GetPivot(RectCorner rectCorner)
        {
            switch (rectCorner)
            {
                case RectCorner.UpperLeft:
                    return new Vector2(0.0f, 1.0f);
                case RectCorner.UpperRight:
                    return new Vector2(1.0f, 1.0f);
                case RectCorner.LowerLeft:
                    return new Vector2(0.0f, 0.0f);
                case RectCorner.LowerRight:
                    return new Vector2(1.0f, 0.0f);
                // Any value not matched above gives (0,0), the same pivot as LowerLeft.
                default:
                    return Vector2.zero;
            }
        }
    }
}
