/*
 * Callback signature for resolving a promise with its value of type T.
 */
namespace Lorsavo.LorveVio.Core.Async
{
    public delegate void ResolveDelegate<T>(T value);
}
