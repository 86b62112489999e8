/*
 * Collects actions from any thread and runs them in order on whichever thread calls ExecuteQueue.
 * The queue is copied and emptied under the lock and run outside it, so actions queued during a
 * run wait for the next call.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Lorsavo.LorveVio.Core.Threading
{
	public class Dispatcher
	{
		List<Action> itsList = new List<Action>();
		object itsLock = new object(); // Synchronization lock object

		public Dispatcher() {
		}

		public void Dispatch(Action theAction)
		{
			lock(itsLock)
			{
				itsList.Add(theAction);
			}
		}


		public void ExecuteQueue()
		{
			List<Action> aCachedList = new List<Action>();
			lock(itsLock)
			{
				aCachedList.AddRange(itsList);
				itsList.Clear();

			}

			for(int i = 0; i < aCachedList.Count; i++)
			{
				aCachedList[i]();
			}
		}
	}
}
