/*
 * The states of a promise: pending until it is fulfilled or rejected.
 */
namespace Lorsavo.LorveVio.Core.Async
{
    public enum PromiseState
    {
        Pending,
        Fulfilled,
        Rejected
    }
}
