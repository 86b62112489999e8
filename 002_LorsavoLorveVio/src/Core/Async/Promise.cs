using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Async
{
    public class SyncInfo
    {
        internal SyncInfo(IEnumerable<IPromise> dependencies, int resolvedCount)
        {
            Dependencies = dependencies;
            ResolvedCount = resolvedCount;
        }

        public IEnumerable<IPromise> Dependencies { get; private set; }
        public int ResolvedCount { get; private set; }
    }
    
    public static class Promise
    {
        /// <summary>
        /// Returns a Promise that resolves once once all promises in the collection promise are resolved.
        ///
        /// Example:
        ///
        /// [C#]
        /// (1) IPromise promise1 = new Promise;
        /// (2) IPromise promise2 = new Promise;
        /// (3) IPromise&lt;SyncInfo&gt; sync = Promise.Sync( promise1, promise2 );
        /// (4) promise1.Resolve();
        /// (5) promise2.Resolve();
        /// (6) sync.WaitFor( unityProvider );
        ///
        /// Stack Trace:
        ///     * -> (1) - new promise is created
        ///     * -> (2) - new promise is created
        ///     * -> (3) - Sync is created with promise1 and promise2. Sync is pending on both promise1 and promise2 to resolve.
        ///                IPromise's EnumeratorWaitFor call is waiting for sync to resolve.
        ///     * -> (4) - promise1 is resolved but sync is still pending on promise2.
        ///     * -> (5) - promise2 is resolved. Sync is resolved because all underlying promises is sync are resolved.
        ///     * -> (6) - Exits the WaitCoroutine loop after dependent promise is resolved.
        /// </summary>
        /// <param name="collection">promises from the collection that need to be resolved in order to resolve the returned promise.</param>
        /// <returns>Returns the syncing promise</returns>
        public static IPromise<SyncInfo> Sync(params IPromise[] collection)
        {
            return SyncImpl.Create(collection);
        }

        /// <summary>
        /// Returns a Promise that resolves once once all promises in the collection promise are resolved.
        /// Example:
        ///
        /// [C#]
        /// (1) IPromise promise1 = new Promise;
        /// (2) IPromise promise2 = new Promise;
        /// (3) IPromise&lt;SyncInfo&gt; sync = Promise.Sync( new List&lt;IPromise&lt;SyncInfo&gt;&gt; { promise1, promise2 } );
        /// (4) promise1.Resolve();
        /// (5) promise2.Resolve();
        /// (6) sync.WaitFor( unityProvider );
        ///
        /// Stack Trace:
        ///     * -> (1) - new promise is created
        ///     * -> (2) - new promise is created
        ///     * -> (3) - Sync is created with promise1 and promise2. Sync is pending on both promise1 and promise2 to resolve.
        ///                IPromise's EnumeratorWaitFor call is waiting for sync to resolve.
        ///     * -> (4) - promise1 is resolved but sync is still pending on promise2.
        ///     * -> (5) - promise2 is resolved. Sync is resolved because all underlying promises is sync are resolved.
        ///     * -> (6) - Exits the WaitCoroutine loop after dependent promise is resolved.
        /// </summary>
        /// <param name="collection">promises from the collection that need to be resolved in order to resolve the returned promise.</param>
        /// <returns>Returns the syncing promise</returns>
        public static IPromise<SyncInfo> Sync(IEnumerable<IPromise> collection)
        {
            return SyncImpl.Create(collection);
        }

        /// <summary>
        /// Returns a Promise that resolves once once all promises in the collection promise are resolved.
        /// Example:
        ///
        /// [C#]
        /// (1) IPromise&lt;int&gt; promise1 = new Promise&lt;int&gt;;
        /// (2) IPromise&lt;int&gt; promise2 = new Promise&lt;int&gt;;
        /// (3) IPromise&lt;SyncInfo&gt; sync = Promise.Sync( new List&lt;IPromise&lt;SyncInfo&gt;&gt; { promise1, promise2 } );
        /// (4) promise1.Resolve();
        /// (5) promise2.Resolve();
        /// (6) sync.WaitFor( unityProvider );
        ///
        /// Stack Trace:
        ///     * -> (1) - new promise is created
        ///     * -> (2) - new promise is created
        ///     * -> (3) - Sync is created with promise1 and promise2. Sync is pending on both promise1 and promise2 to resolve.
        ///                IPromise's EnumeratorWaitFor call is waiting for sync to resolve.
        ///     * -> (4) - promise1 is resolved but sync is still pending on promise2.
        ///     * -> (5) - promise2 is resolved. Sync is resolved because all underlying promises is sync are resolved.
        ///     * -> (6) - Exits the WaitCoroutine loop after dependent promise is resolved.
        /// </summary>
        /// <param name="collection">promises from the collection that need to be resolved in order to resolve the returned promise.</param>
        /// <returns>Returns the syncing promise</returns>
        public static IPromise<SyncInfo> Sync<T>(IEnumerable<IPromise<T>> collection)
        {
            return SyncImpl.Create(collection.Cast<IPromise>());
        }

        /// <summary>
        /// Returns a Promise that resolves when all promises in the collection are resolved.
        /// Example:
        ///
        /// [C#]
        /// (1) IPromise&lt;int&gt; promise1 = new Promise&lt;int&gt;;
        /// (2) IPromise&lt;int&gt; promise2 = new Promise&lt;int&gt;;
        /// (3) IPromise&lt;int&gt; promise3 = new Promise&lt;int&gt;;
        /// (4) IPromise&lt;int[]&gt; allResults = Promise.All( promise1, promise2, promise3 );
        /// (5) promise1.Resolve( 8 );
        /// (6) promise2.Resolve( 12 );
        /// (7) promise3.Resolve( 100 );
        /// (8) allResults.OnResolved( value => Debug.Log( value[0] + ", " + value[1] + "," + value[2] ) );
        ///
        /// Stack Trace:
        ///     * -> (1) - new promise is created
        ///     * -> (2) - new promise is created
        ///     * -> (3) - new promise is created
        ///     * -> (4) - All is awaiting promise1, promise2, and promise3 to resolve.
        ///     * -> (5) - promise1 resolved so All is still waiting on promise2 and promise3
        ///     * -> (6) - promise2 resolved so All is still waiting on promise3
        ///     * -> (7) - promise3 resolved so All is resolved with results
        ///     * -> (8) - "8, 12,100" is written to the console
        /// </summary>
        /// <param name="collection">promises from the collection that need to be resolved in order to resolve the returned promise.</param>
        /// <returns>Returns a promise that convert the promise collection to a collection of results.</returns>
        public static IPromise<T[]> All<T>(params IPromise<T>[] collection)
        {
            return AllImpl<T>.Create(collection);
        }

        /// <summary>
        /// Returns a Promise that resolves when all promises in the collection are resolved.
        /// Example:
        ///
        /// [C#]
        /// (1) IPromise&lt;int&gt; promise1 = new Promise&lt;int&gt;;
        /// (2) IPromise&lt;int&gt; promise2 = new Promise&lt;int&gt;;
        /// (3) IPromise&lt;int&gt; promise3 = new Promise&lt;int&gt;;
        /// (4) IPromise&lt;int[]&gt; allResults = Promise.All( new List&lt;IPromise&lt;int&gt;&gt; { promise1, promise2, promise3 } );
        /// (5) promise1.Resolve( 8 );
        /// (6) promise2.Resolve( 12 );
        /// (7) promise3.Resolve( 100 );
        /// (8) allResults.OnResolved( value => Debug.Log( value[0] + ", " + value[1] + "," + value[2] ) );
        ///
        /// Stack Trace:
        ///     * -> (1) - new promise is created
        ///     * -> (2) - new promise is created
        ///     * -> (3) - new promise is created
        ///     * -> (4) - All is awaiting promise1, promise2, and promise3 to resolve.
        ///     * -> (5) - promise1 resolved so All is still waiting on promise2 and promise3
        ///     * -> (6) - promise2 resolved so All is still waiting on promise3
        ///     * -> (7) - promise3 resolved so All is resolved with results
        ///     * -> (8) - "8, 12,100" is written to the console
        /// </summary>
        /// <param name="collection">promises from the collection that need to be resolved in order to resolve the returned promise.</param>
        /// <returns>Returns a promise that convert the promise collection to a collection of results.</returns>
        public static IPromise<T[]> All<T>(IEnumerable<IPromise<T>> collection)
        {
            return AllImpl<T>.Create(collection);
        }

        /// <summary>
        /// Create a rejected promise of a specific inner promise type.
        /// </summary>
        /// <param name="e">An exception that the rejection was caused by</param>
        /// <returns>Returns a rejected promise</returns>
        public static IPromise<T> Rejected<T>(Exception e)
        {
            return Promise<T>.Create((resolve, reject) => reject(e));
        }

        /// <summary>
        /// Create a rejected promise of a specific inner promise type.
        /// </summary>
        /// <param name="errmsg">Message to send to be set as the exception's message</param>
        /// <returns>Returns a rejected promise</returns>
        public static IPromise<T> Rejected<T>(string errmsg)
        {
            return Rejected<T>(new Exception(errmsg));
        }

        /// <summary>
        /// Create a resolved promise with a initial promise state with a specific inner promise type. This means the promise is already resolved.
        /// </summary>
        /// <param name="data">Data is the resolved value of the promise</param>
        /// <returns>Returns a resolved promise</returns>
        public static IPromise<T> Resolved<T>(T data)
        {
            return Promise<T>.Create((resolve, reject) => resolve(data));
        }

        /// <summary>
        /// Convert any thrown exception into an exception which will result in a rejected promise.
        /// </summary>
        /// <param name="f">Action to execute the catch and reject the promise.</param>
        /// <returns>Returns a provided <paramref name="f"/> function where any exceptions thrown are converted into an exception the reject action can catch</returns>
        internal static Func<TIn, TOut> CatchAndReject<TIn, TOut>(Func<TIn, TOut> f)
        {
            return data =>
            {
                try
                {
                    return f(data);
                }
                catch (Exception ex)
                {
                    throw new PromiseRejectException(ex);
                }
            };
        }
    }

    /// <summary>
    /// Base promise no known inner promise type.
    /// </summary>
    public abstract class PromiseBase
    {
        protected PromiseState state = PromiseState.Pending;

        //  Resolve or Rejected handlers - called when Promise is resolved with data or with an error
        protected event ResolveOrRejectedHandler resolveOrRejectedHandlers;

        /// <summary>
        /// This function is called by the Promise implmentation in order to define how to handle the promise resolving.
        /// For example when Then() or Catch() is called
        /// </summary>
        /// <param name="h">Resolve or Rejected handler that is called after the promise is resolved</param>
        internal void Then(ResolveOrRejectedHandler h)
        {
            this.resolveOrRejectedHandlers += h;
            CallHandlers();
        }

        /// <summary>
        /// Call the all promise's resolve or rejected handlers.
        /// </summary>
        protected void CallHandlers()
        {
            if (this.state == PromiseState.Pending)
            {
                return;
            }

            // Handlers can only be called once
            ResolveOrRejectedHandler resolveOrReject = this.resolveOrRejectedHandlers;
            this.resolveOrRejectedHandlers = null;

            if (resolveOrReject != null)
            {
                resolveOrReject();
            }
        }

        /// <summary>
        /// Internal promise handler to call when promise is resolved or rejected
        /// </summary>
        public delegate void ResolveOrRejectedHandler();
    }

    /// <summary>
    /// Special promise internal implementation to sync a collection of promises. This promise has an inner type of
    /// <see cref="SyncInfo"/> because it can be assumed the collection of promises do not return a value in the sync use case.
    /// </summary>
    internal class SyncImpl
    {
        internal static IPromise<SyncInfo> Create(IEnumerable<IPromise> collection)
        {
            return Promise<SyncInfo>.Create((resolve, reject) =>
                                            {
                                                int numberPending = collection.Count();
                                                if (numberPending == 0)
                                                {
                                                    resolve(new SyncInfo(collection, 0));
                                                    return;
                                                }

                                                PromiseBase.ResolveOrRejectedHandler resolvedHandleForSync = () =>
                                                {
                                                    if (--numberPending == 0)
                                                    {
                                                        resolve(new SyncInfo(collection, numberPending));
                                                    }
                                                };

                                                foreach (PromiseBase resolvable in collection)
                                                {
                                                    resolvable.Then(resolvedHandleForSync);
                                                }
                                            });
        }
    }

    /// <summary>
    /// Special promise internal implementation to convert a collection of unknown promises into an enumerable of results.
    /// </summary>
    /// <typeparam name="T">Inner promise type of return promise type (which is a collection of all the predetermined promise results)</typeparam>
    internal class AllImpl<T>
    {
        internal static IPromise<T[]> Create(IEnumerable<IPromise<T>> collection)
        {
            return Promise<T[]>.Create((resolve, reject) =>
                                       {
                                           var results = new T[collection.Count()];
                                           int numberPending = results.Length;
                                           bool rejected = false;

                                           if (numberPending == 0)
                                           {
                                               resolve(results);
                                           }
                                           else
                                           {
                                               int index = 0;
                                               foreach (IPromise<T> promisedValue in collection)
                                               {
                                                   int resultIndex = index++;
                                                   promisedValue
                                                       .Then(value =>
                                                             {
                                                                 results[resultIndex] = value;
                                                                 if (--numberPending == 0)
                                                                 {
                                                                     resolve(results);
                                                                 }

                                                                 return value;
                                                             })
                                                       .Catch(ex =>
                                                              {
                                                                  if (!rejected)
                                                                  {
                                                                      rejected = true;
                                                                      reject(ex);
                                                                  }
                                                              });
                                               }
                                           }
                                       });
        }
    }

    /// <summary>
    /// A promise is a object which will eventually provide a value or throw an exception.
    ///
    /// A promise can be pending or two final states: with a value (aka "fulfilled" or "resolved") or with an error (aka "rejected")
    /// </summary>
    /// <typeparam name="T">Type of the resolved value</typeparam>
    public class Promise<T> : PromiseBase, IPromise<T>
    {
        private T data;		//  The resolved data
        private Exception error;	//  The promise error if it's rejected

        private event Action<Exception> rejectHandlers;
        private event Action<T> resolveHandlers;

        protected Promise()
            : base()
        {
        }

        /// <summary>
        /// Creates a promise of type T.
        /// </summary>
        /// <param name="promiseResolver">Promise resolver condition. This is a set of instructions on completing the promise by "resolving or rejecting" the promise.</param>
        /// <returns>Returns promise of <see cref="T"/></returns>
        public static Promise<T> Create(Action<ResolveDelegate<T>, RejectDelegate> promiseResolver)
        {
            var promise = new Promise<T>();

            promiseResolver(promise.Resolve, promise.Reject);
            return promise;
        }

        /// <summary>
        /// Handle the promise when it is fulfilled or resolved with a value. The provided handler will run computation
        /// on the promise's fulfilled value, and return a new result. This result will be used to create another promise
        /// and it will be returned.
        /// </summary>
        /// <param name="computeHandler">Promise's fulfilled/resolved data handler. This is the function that will transform the promise's inner value from one type of to another</param>
        /// <typeparam name="TOut">New type of the promise this function will return</typeparam>
        /// <returns>Returns a new promise that contains the new transformed inner value</returns>
        public IPromise<TOut> Then<TOut>(Func<T, TOut> computeHandler)
        {
            if (typeof(IPromise).IsAssignableFrom(typeof(TOut)))
            {
                throw new Exception("IPromise<T>.Then() should not be used to pass a promise as a result! Use IPromise<T>.ThenP() for that.");
            }

			var newp = new Promise<TOut>();

            this.resolveHandlers += (data) =>
            {
                try
                {
                    newp.Resolve(computeHandler(data));
                }
                catch (Exception ex) when (!newp.IsDone)
                {
                    newp.Reject((ex as PromiseRejectException)?.InnerException ?? ex);
                }
            };

            this.rejectHandlers += newp.Reject;
            this.CallHandlers();

            return newp;
        }

        /// <summary>
        /// Similarly to <see cref="Then{TOut}"/> handle the promise when it is fulfilled or resolved with a value. However,
        /// the handler returns a promise instead of a value.
        /// </summary>
        /// <param name="computeHandler">Promise's fulfilled/resolved data handler and returns a promise. This is the function that will transform the promise's inner value from one type of to another</param>
        /// <typeparam name="TOut">New type of the promise this function will return</typeparam>
        /// <returns>Returns a new promise that contains the new transformed inner value</returns>
        public IPromise<TOut> ThenP<TOut>(Func<T, IPromise<TOut>> computeHandler)
        {
            var newp = new Promise<TOut>();

            this.resolveHandlers += (data) =>
            {
                try
                {
                    IPromise<TOut> returnPromise = computeHandler(data);
                    returnPromise.OnResolved((d) => newp.Resolve(d));
                    returnPromise.Catch((rejectError) => newp.Reject(rejectError));
                }
                catch (Exception ex) when (!newp.IsDone)
                {
                    newp.Reject((ex as PromiseRejectException)?.InnerException ?? ex);
                }
            };

            this.rejectHandlers += newp.Reject;
            this.CallHandlers();

            return newp;
        }

        /// <summary>
        /// Handle the promise when it is fulfilled or resolved with a value. The provided handler will run some
        /// computation, and will NOT make a new promise and no value is returned, the promise remains untouched.
        /// </summary>
        /// <param name="dataHandler">Promise's fulfilled/resolved data handler</param>
        public void OnResolved(Action<T> dataHandler)
        {
            this.resolveHandlers += dataHandler;
            CallHandlers();
        }

        /// <summary>
        /// Handle the promise when it is rejected with a error. The provided handler will run computation
        /// on the promise's rejected value. A new promise is created and rejected with the same error, or with
        /// the error the handler rejects with.
        /// </summary>
        /// <param name="errorHandler">Promise's rejected error handler</param>
        /// <returns>Returns a new promise that is rejected with the error</returns>
        public IPromise<T> Catch(Action<Exception> errorHandler)
        {
            var newp = new Promise<T>();

            this.resolveHandlers += (arg) => newp.Resolve(arg);
            this.rejectHandlers += (Exception e) =>
            {
                try
                {
                    errorHandler(e);
                    newp.Reject(e);
                }
                catch (Exception ex) when (!newp.IsDone)
                {
                    newp.Reject((ex as PromiseRejectException)?.InnerException ?? ex);
                }
            };

            this.CallHandlers();

            return newp;
        }

        /// <summary>
        /// Handle the promise when it is rejected with a error. The provided handler will run computation
        /// on the promise's rejected error. THen inner value for the return promise is a resolved value.
        /// </summary>
        /// <param name="recoveryHandler">Promise's rejected error handler. This is the function that will transform the promise's error into a value</param>
        /// <returns>Returns a new promise that is resolved with the recovered value</returns>
        public IPromise<T> Recover(Func<Exception, T> recoveryHandler)
        {
            var newp = new Promise<T>();

            this.resolveHandlers += (arg) => newp.Resolve(arg);
            this.rejectHandlers += (Exception e) =>
            {
                try
                {
                    newp.Resolve(recoveryHandler(e));
                }
                catch (Exception ex) when (!newp.IsDone)
                {
                    newp.Reject((ex as PromiseRejectException)?.InnerException ?? ex);
                }
            };

            this.CallHandlers();

            return newp;
        }

        /// <summary>
        /// Handle the promise when it is rejected with a error. The provided handler will run computation
        /// on the promise's rejected error. The return result will be another promise.
        /// </summary>
        /// <param name="recoveryHandler">Promise's rejected error handler and returns a promise. This is the function that will transform the promise's error into a new promise</param>
        /// <returns>Returns a new promise that follows the promise returned by the handler</returns>
        public IPromise<T> RecoverP<TOutP>(Func<Exception, TOutP> recoveryHandler) where TOutP : IPromise<T>
        {
            var newp = new Promise<T>();

            this.resolveHandlers += (arg) => newp.Resolve(arg);
            this.rejectHandlers += (Exception e) =>
            {
                try
                {
                    var returnPromise = recoveryHandler(e);
                    returnPromise.OnResolved((d) => newp.Resolve(d));
                    returnPromise.Catch((rejectError) => newp.Reject(rejectError));
                }
                catch (Exception ex) when (!newp.IsDone)
                {
                    newp.Reject((ex as PromiseRejectException)?.InnerException ?? ex);
                }
            };

            this.CallHandlers();

            return newp;
        }

        #region IPromise
        public T Data
        {
            get
            {
                if (this.state == PromiseState.Pending)
                {
                    throw new Exception("Use WaitFor before accessing data or .Then");
                }

                if (state == PromiseState.Rejected)
                {
                    throw this.error;
                }

                return data;
            }
        }

        /// <summary>
        /// Wait for the Promise to be resolved before continuing execution of program flow.
        /// </summary>
        /// <param name="behaviour">Behaviour that runs the waiting coroutine.</param>
        public Coroutine WaitFor(MonoBehaviour behaviour)
        {
            return behaviour.StartCoroutine(this.WaitForCo());
        }

        /// <summary>
        /// Wait for the Promise to be resolved before continuing execution of program flow.
        /// </summary>
        /// <param name="unityProvider">Unity provider for accessing Unity APIs as well as coroutining ability.</param>
        public Coroutine WaitFor(IUnityProvider unityProvider)
        {
            return unityProvider.StartCoroutine(this.WaitForCo());
        }

        private IEnumerator WaitForCo()
        {
            while (this.state == PromiseState.Pending)
            {
                yield return null;
            }
        }

        /// <summary>
        /// True if the promise is in either fulfilled (resolved) or rejected (rejected) state.
        /// </summary>
        public bool IsDone
        {
            get { return this.state != PromiseState.Pending; }
        }

        /// <summary>
        /// True if the promise is in rejected state.
        /// </summary>
        public bool HasError
        {
            get
            {
                return this.state == PromiseState.Rejected;
            }
        }

        /// <summary>
        /// Returns the promise's error.
        /// </summary>
        public Exception Error
        {
            get { return this.error; }
        }

        public override string ToString()
        {
            return String.Format("[State: {0}; Data: {1}]", this.state, this.data);
        }
        #endregion

        #region PromiseBase
        private new void CallHandlers()
        {
            if (this.state == PromiseState.Pending)
            {
                return;
            }

            // Handlers can only be called once
            var resolveHandlers = this.resolveHandlers;
            var rejectHandler = this.rejectHandlers;

            this.resolveHandlers = null;
            this.rejectHandlers = null;
            base.CallHandlers();

            if (this.state == PromiseState.Fulfilled)
            {
                if (resolveHandlers != null)
                {
                    resolveHandlers(this.data);
                }
            }
            else if (this.state == PromiseState.Rejected)
            {
                if (rejectHandler != null)
                {
                    rejectHandler(this.error);
                }
            }
        }
        #endregion

        #region Resolve/Reject
        /// <summary>
        /// Resolve the promise with a particular value.
        /// </summary>
        /// <param name="t">Value to resolve the promise with</param>
        protected void Resolve(T t)
        {
            if (this.state != PromiseState.Pending)
            {
                throw new Exception("Resolve can only be called once, on a pending promise.");
            }

            this.data = t;
            this.state = PromiseState.Fulfilled;
            this.CallHandlers();
        }

        /// <summary>
        /// Rejects the promise with a particular exception.
        /// </summary>
        /// <param name="e">Exception to reject the promise with</param>
        protected void Reject(Exception e)
        {
            if (this.state != PromiseState.Pending)
            {
                throw new Exception("Reject can only be called once, on a pending promise.");
            }

            this.error = e;
            this.state = PromiseState.Rejected;
            this.CallHandlers();
        }
        #endregion
    }
}
