/*
 * Power states of the device; Unknown is the only value declared.
 */
namespace Lorsavo.LorveVio.Core.SystemUtils
{
    public enum PowerState
    {
        Unknown
    }
}
