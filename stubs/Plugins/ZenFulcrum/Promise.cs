// Stand-in for the ZenFulcrum Embedded Browser plug-in: the promise of a script result, settled
// when made (scripts are answered at once, see Browser).
using System;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class Promise<T> : IPromise<T>
    {
        readonly T value;
        readonly Exception error;

        public Promise(T value) { this.value = value; }

        public Promise(Exception error) { this.error = error; }

        public IPromise<T> Then(Action<T> onResolved)
        {
            if (error == null) onResolved(value);
            return this;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            if (error != null) onRejected(error);
            return this;
        }
    }
}
