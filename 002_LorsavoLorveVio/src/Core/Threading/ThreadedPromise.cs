/*
 * Wraps a Promise whose work runs on a newly started thread. The action's resolve and reject
 * calls, and any exception it throws, settle the promise from that worker thread.
 */
using System;
using System.Threading;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Utils;
using UnityEngine;
using Thread = System.Threading.Thread;

namespace Lorsavo.LorveVio.Core.Threading
{
	internal class ThreadedPromise<T> : Promise<T>
	{
		private Action<ResolveDelegate<T>, RejectDelegate> action;
		  
		public ThreadedPromise()
		{
		}

		public static ThreadedPromise<T> CreateThreaded(Action<ResolveDelegate<T>, RejectDelegate> action)
		{
			var promise = new ThreadedPromise<T>();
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
			Resolve(parameter);
		}
		  
		private void RejectThreaded(Exception e)
		{
			Reject(e);
		}
	}
}
