/*
 * Runs queued actions on their own threads, with at most a set number active at once. EnqueueTask
 * only records an item. A watchdog thread, begun by Start, wakes every watchDogTimer milliseconds
 * and starts waiting items under the list lock. Each item that ends decrements itemsTodo, and
 * reaching zero sets emptyEvent, which releases WaitAll. The finished and failed events are raised
 * on the worker threads.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;

using Debug = UnityEngine.Debug;

namespace Lorsavo.LorveVio.Core.Threading
{
	public class SimpleThreadPoolItem
	{
		public readonly Thread thread;

		SimpleThreadPoolItemState state = SimpleThreadPoolItemState.Waiting;
		Exception exception;

		object data;


		public SimpleThreadPoolItem(Action<object> actionThread, Action actionFinished, Action<SimpleThreadPoolItem> actionFailed, object data)
		{
			this.data = data;

			// A throwing action is recorded and reported through actionFailed first. The item is
			// still marked Finished and counted down afterwards, so a failure fires both events.
			thread = new Thread(delegate() {
				state = SimpleThreadPoolItemState.Running;

				try
				{

					actionThread(this.data);

				} catch(Exception e) {
					exception = e;

					actionFailed(this);

				}
				
				state = SimpleThreadPoolItemState.Finished;
				actionFinished();
			});
		}


		public void Start()
		{
			// Only a Waiting item starts, so a repeated Start does nothing.
			if(state == SimpleThreadPoolItemState.Waiting)
			{
				state = SimpleThreadPoolItemState.Starting;
				thread.Start();
			}
		}


		public Exception Exception
		{
			get { return exception; }
		}

		public SimpleThreadPoolItemState State
		{
			get { return state; }
		}

		public object Data
		{
			get { return data; }
		}
	}



	public class SimpleThreadPool
	{
		/// <summary>
		/// Handle threads.
		/// </summary>
		Thread mainThread;
		volatile bool mainThreadActive;
		
		/// <summary>
		/// Event and method handling.
		/// </summary>
		ManualResetEvent emptyEvent = new ManualResetEvent(true);

		public event Action<object, long> PoolItemFinishedEvent;
		public event Action<object, SimpleThreadPoolItem> PoolItemFailedEvent;



		int watchDogTimer = 500;

		int concurrentThreads = 1;

		List<SimpleThreadPoolItem> listThreads = new List<SimpleThreadPoolItem>();


		public SimpleThreadPool(int concurrentThreads)
		{
			this.concurrentThreads = concurrentThreads;
		}


		void HandlePoolItemFinished()
		{
			// The decrement and test use the returned value, so exactly one finishing thread sees
			// zero and sets the event.
			long localItemsTodo = Interlocked.Decrement(ref itemsTodo);
			if (localItemsTodo == 0)
				emptyEvent.Set();

			OnPoolItemFinishedEvent(localItemsTodo);
		}

		void HandlePoolItemFailed(SimpleThreadPoolItem poolItem)
		{
			OnPoolItemFailedEvent(poolItem);
		}


		/// <summary>
		/// The event starts set, so this returns at once if nothing was ever enqueued.
		/// </summary>
		public void WaitAll()
		{
			emptyEvent.WaitOne ();
		}


		public int Running 
		{
			get { 
				int localRunning = 0;
				foreach(var poolItem in listThreads) {
					// Starting counts as running, so an item just started fills a slot before its
					// thread runs.
					if(poolItem.State == SimpleThreadPoolItemState.Running || poolItem.State == SimpleThreadPoolItemState.Starting) {
						localRunning++;
					}
				}
				return localRunning;
			}
		}


		public int Waiting 
		{
			get { 
				int localWaiting = 0;
				foreach(var poolItem in listThreads) {
					if(poolItem.State == SimpleThreadPoolItemState.Waiting) {
						localWaiting++;
					}
				}
				return localWaiting;
			}
		}


		public int Finished
		{
			get { 
				int localFinished = 0;
				foreach(var poolItem in listThreads) {
					if(poolItem.State == SimpleThreadPoolItemState.Finished) {
						localFinished++;
					}
				}
				return localFinished;
			}
		}


		/// https://msdn.microsoft.com/en-us/library/3yy8dh9s(v=vs.90).aspx
		long itemsTodo = 0;
		public void EnqueueTask(Action<object> action, object data = null)
		{
			// The count rises and the event resets before the item is listed, so WaitAll blocks
			// from this point. Items run only once the watchdog is started.
			Interlocked.Increment(ref itemsTodo);
			emptyEvent.Reset ();
			var localItem = new SimpleThreadPoolItem(action, HandlePoolItemFinished, HandlePoolItemFailed, data);

			lock (listThreads) {
				listThreads.Add (localItem);
			}
		}


		public long ItemsTodo
		{
			get {
				return Interlocked.Read(ref itemsTodo);
			}
		}


		public void Start()
		{
            // The watchdog is created only once, so further Start calls do nothing.
            if (mainThread == null) {
                // Unity and Win8 threads have limited warm-up time. They block
                // main thread.
                mainThread = new Thread(mainThreadRunner);
                mainThreadActive = true;
                mainThread.Start();
            }
		}


		public void Stop()
		{
			// The watchdog loop exits after its current sleep, and items already running finish
			// normally.
			mainThreadActive = false;
		}


		public bool HadAnyException()
		{
			// Only items still in the list are checked. ClearFinished drops finished items,
			// including failed ones, along with their exceptions.
			for (int i = 0; i < listThreads.Count; i++) {
				if(listThreads[i].Exception != null) {
					return true;
				}
			}
			return false;
		}


		public void ClearFinished()
		{
			lock (listThreads) {
				// Removal goes back to front so the indices still to visit stay valid.
				for (int i = listThreads.Count - 1; i >= 0; i--) {
					if(listThreads[i].State == SimpleThreadPoolItemState.Finished) {
						listThreads.RemoveAt(i);
					}
				}
			}
		}


		void mainThreadRunner()
		{
			while(mainThreadActive) {
				Thread.Sleep(watchDogTimer);
				lock (listThreads) {
					CheckRunning();
				}
			}
		}

		void CheckRunning()
		{
			// Starts waiting items one by one until none wait or the limit is reached. With a
			// limit of 2 and five waiting, two start and three wait for the next tick.
			for(;;) {
				if(Waiting == 0) {
					break;
				}
				if(Running >= concurrentThreads) {
					break;
				}

				for(int i = 0; i < listThreads.Count; i++) {
					if(listThreads[i].State == SimpleThreadPoolItemState.Waiting) {
						listThreads[i].Start();
						break;
					}
				}
			}
		}


		void OnPoolItemFinishedEvent(long itemsTodoLocal)
		{
			Action<object, long> poolItemFinishedEventLocal = PoolItemFinishedEvent;

			if (poolItemFinishedEventLocal != null)
				poolItemFinishedEventLocal (this, itemsTodoLocal);
		}

		void OnPoolItemFailedEvent(SimpleThreadPoolItem poolItem)
		{
			Action<object, SimpleThreadPoolItem> poolItemFailedEventLocal = PoolItemFailedEvent;

			if (poolItemFailedEventLocal != null)
				poolItemFailedEventLocal (this, poolItem);
		}
	}


}
