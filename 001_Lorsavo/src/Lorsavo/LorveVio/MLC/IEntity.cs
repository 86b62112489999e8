/*
 * Base contract for identifiable objects; IViewPoint and IParameter both extend it.
 */
namespace Lorsavo.LorveVio.MLC
{
    public interface IEntity
    {
        string Id { get; }
    }
}
