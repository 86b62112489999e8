namespace Lorsavo.LorveVio.Core.Async
{
    /// <summary>
    /// An object that initializes itself asynchronously; Initialization resolves when it is ready.
    /// </summary>
    public interface IAsyncInitialization
    {
        IPromise<bool> Initialization { get; }
    }
}
