using System;

namespace Lorsavo.LorveVio.Core.Async
{
    /// <summary>
    /// A promise of no known inner type: its state and error.
    /// </summary>
    public interface IPromise
    {
        bool IsDone { get; }
        bool HasError { get; }
        Exception Error { get; }
    }
}
