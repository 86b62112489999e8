/*
 * Names the four corners of a rectangle, upper and lower, left and right.
 */
namespace Lorsavo.LorveVio.Core.BasicTypes
{
    public enum RectCorner
    {
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight
    }
}
