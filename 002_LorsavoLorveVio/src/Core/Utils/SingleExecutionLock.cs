using System;
using System.Collections.Generic;

using Lorsavo.LorveVio.Core.Logger;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// A helper class to handle startup chains and prevent single initialisation procedures from being executed twice.
    /// </summary>
    public class SingleExecutionLock
    {
        private bool wasExecuted;
        private bool isExecuting;
        private bool logRecursiveRequests;

        private List<Action> callbacksToNotify = new List<Action>();

        public SingleExecutionLock(bool logRecursiveRequests=false)
        {
            this.logRecursiveRequests = logRecursiveRequests;
        }

        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        /// <summary>
        /// Signals if the execution lock was already entered once.
        /// </summary>
        public bool WasExecuted
        {
            get { return wasExecuted; }
        }

        /// <summary>
        /// Gets a value indicating whether the initializer should proceed with its initialisation.
        /// </summary>
        /// <param name="callWhenFinished"></param>
        /// <returns><c>true</c> if should initialize; otherwise, <c>false</c>.</returns>
        public bool Execute(Action callWhenFinished)
        {
            if (wasExecuted)
            {
                if (callWhenFinished != null)
                {
                    callWhenFinished();
                }

                return false;
            }

            if (callWhenFinished != null)
            {
                callbacksToNotify.Add(callWhenFinished);
            }

            if (isExecuting)
            {
                if (logRecursiveRequests)
                {
                    Log.Error("Recursive SingleExecutionLock execution-request detected.");
                }

                return false;
            }

            isExecuting = true;

            return true;
        }

        /// <summary>
        /// Must be called when the API is ready for other singleton-routines to run.
        /// </summary>
        public void Finished()
        {
            isExecuting = false;
            wasExecuted = true;

            foreach (var callback in callbacksToNotify)
            {
                callback();
            }

            callbacksToNotify = null;
        }

        /// <summary>
        /// Executes a guarded block of code once.
        /// </summary>
        /// <param name="guardedBlock">Guarded block.</param>
        public void ExecuteOnce(Action guardedBlock, Action callWhenFinished=null)
        {
            if (Execute(callWhenFinished))
            {
                guardedBlock();
                Finished();
            }
        }
    }
}
