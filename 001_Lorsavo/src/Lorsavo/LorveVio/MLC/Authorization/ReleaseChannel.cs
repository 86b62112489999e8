/*
 * Release channels, each pinned to a fixed integer value for storage.
 */
namespace Lorsavo.LorveVio.MLC.Authorization
{
    public enum ReleaseChannel
    {
        Internal = 0,
        Release = 1,
        Test = 2
    }
}
