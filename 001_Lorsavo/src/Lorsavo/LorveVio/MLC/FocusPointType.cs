/*
 * Says whether a focus point is a plain position or a model.
 */
namespace Lorsavo.LorveVio.MLC
{
    public enum FocusPointType
    {
        Position = 0,
        Model = 1
    }
}
