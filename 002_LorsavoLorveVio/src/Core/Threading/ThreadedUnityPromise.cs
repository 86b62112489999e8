/*
 * Runs the work on a new thread, like ThreadedPromise, but settles the promise through a
 * Dispatcher. Resolve and Reject therefore happen when some thread runs ExecuteQueue. A failure to
 * start the thread still rejects directly on the calling thread.
 */
using System;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Thread = System.Threading.Thread;

namespace Lorsavo.LorveVio.Core.Threading
{
	internal class ThreadedUnityPromise<T> : Promise<T>
	{
		private Dispatcher dispatcher;
		private Action<ResolveDelegate<T>, RejectDelegate> action;
		  
		public ThreadedUnityPromise()
		{
		}

		public static ThreadedUnityPromise<T> CreateThreaded(Action<ResolveDelegate<T>, RejectDelegate> action, Dispatcher dispatcher = null)
		{
			var promise = new ThreadedUnityPromise<T>();
			promise.dispatcher = dispatcher;
			promise.action = action;

			try
			{
				var thread = new Thread(promise.PromiseThread);
				thread.Start();
			}
			catch (Exception exception)
			{
				promise.Reject(exception);
			}

			return promise;
		}
	  
		private void PromiseThread()
		{
			try
			{
				action.Invoke(ResolveThreaded, RejectThreaded);
			}
			catch (Exception exception)
			{
				RejectThreaded(exception);
			}
		}
		  
		private void ResolveThreaded(T parameter)
		{
			// With no dispatcher given, the one from the container's UnityProvider is fetched on
			// first use and then kept.
			if (dispatcher == null) {
				dispatcher = ((UnityProvider)IoCContainer.Instance.Resolve<IUnityProvider>()).Dispatcher;
			}

			dispatcher.Dispatch(() => {
				Resolve(parameter);
			});
		}
		  
		private void RejectThreaded(Exception e)
		{
			if (dispatcher == null) {
				dispatcher = ((UnityProvider)IoCContainer.Instance.Resolve<IUnityProvider>()).Dispatcher;
			}

			// The exception is captured in the queued action and rethrows nothing here; the
			// rejection lands only when the queue runs.
			dispatcher.Dispatch(() =>
			{
				Reject(e);
			});
		}
	}
}
