/*
 * Produces the root LorveVioApp model; this contract fixes no source or format.
 */
namespace Lorsavo.LorveVio.MLC
{
    public interface IDataFormatLoader
    {
        LorveVioApp LoadLorveVioApp();
    }
}
