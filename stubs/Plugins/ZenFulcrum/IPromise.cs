// Stand-in for the ZenFulcrum Embedded Browser plug-in: the promise of a script result.
using System;

namespace ZenFulcrum.EmbeddedBrowser
{
    public interface IPromise<T>
    {
        IPromise<T> Then(Action<T> onResolved);
        IPromise<T> Catch(Action<Exception> onRejected);
    }
}
