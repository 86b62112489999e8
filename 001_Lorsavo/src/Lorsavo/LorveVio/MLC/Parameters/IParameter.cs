/*
 * An identifiable entity whose untyped value can be read and replaced.
 */
namespace Lorsavo.LorveVio.MLC.Parameters
{
    public interface IParameter : IEntity
    {
        object Value { get; set; }
    }
}
