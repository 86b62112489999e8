using System;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Async
{
    /// <summary>
    /// A value or an error to come; see Promise&lt;T&gt; for what each member does.
    /// </summary>
    public interface IPromise<T> : IPromise
    {
        T Data { get; }

        IPromise<TOut> Then<TOut>(Func<T, TOut> computeHandler);
        IPromise<TOut> ThenP<TOut>(Func<T, IPromise<TOut>> computeHandler);
        void OnResolved(Action<T> handler);
        IPromise<T> Catch(Action<Exception> errorHandler);
        IPromise<T> Recover(Func<Exception, T> recoveryHandler);
        IPromise<T> RecoverP<TOutP>(Func<Exception, TOutP> recoveryHandler) where TOutP : IPromise<T>;

        Coroutine WaitFor(MonoBehaviour behaviour);
        Coroutine WaitFor(IUnityProvider unityProvider);
    }
}
