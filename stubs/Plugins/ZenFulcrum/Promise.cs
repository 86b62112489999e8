// Stand-in for the ZenFulcrum Embedded Browser plug-in: the promise of a script result.
using System;
using System.Collections.Generic;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class Promise<T> : IPromise<T>
    {
        readonly List<Action<T>> resolved = new List<Action<T>>();
        readonly List<Action<Exception>> rejected = new List<Action<Exception>>();
        bool done;
        T value;
        Exception error;

        public IPromise<T> Then(Action<T> onResolved)
        {
            if (!done) resolved.Add(onResolved);
            else if (error == null) onResolved(value);
            return this;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            if (!done) rejected.Add(onRejected);
            else if (error != null) onRejected(error);
            return this;
        }

        public void Resolve(T result)
        {
            done = true;
            value = result;
            foreach (var callback in resolved) callback(result);
        }

        public void Reject(Exception e)
        {
            done = true;
            error = e;
            foreach (var callback in rejected) callback(e);
        }
    }
}
