/*
 * Kinds of model, each pinned to a fixed integer value.
 */
namespace Lorsavo.LorveVio.MLC
{
    public enum ModelType
    {
        Virtual = 0,
        Real = 1,
        RealOverDraw = 2,
        Toon = 3
    }
}
