/*
 * Exercises the promise library: chaining with Then and ThenP, a rejection flowing to Catch and
 * Recover, misuse that throws, ready-made resolved and rejected promises, and combining promises
 * with Sync and All. Pending<T> keeps the resolve and reject callbacks handed to
 * Promise<T>.Create, so each test settles a promise exactly when it chooses. Handlers attached
 * before settling have run by the time Resolve or Reject returns, which is why the asserts follow
 * those calls directly.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Async;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Core
{
    public class PromiseTests
    {
        class Pending<T>
        {
            public ResolveDelegate<T> Resolve;
            public RejectDelegate Reject;
            public IPromise<T> Promise;

            public Pending()
            {
                // The callbacks are stored from inside the executor, and each test calls them only
                // after construction.
                Promise = Promise<T>.Create((resolve, reject) => { Resolve = resolve; Reject = reject; });
            }
        }

        [Fact]
        public void ChainRunsHandlersWhenSettled()
        {
            var source = new Pending<int>();
            var seen = new List<string>();

            // 21 doubled gives 42, and ThenP chains a handler that returns a promise, taking that
            // promise's value as its own.
            var doubled = source.Promise.Then(v => v * 2);
            doubled.OnResolved(v => seen.Add("resolved " + v));
            var text = doubled.ThenP(v => Promise.Resolved("n=" + v));

            Assert.False(doubled.IsDone);
            source.Resolve(21);

            Assert.Equal(new[] { "resolved 42" }, seen);
            Assert.Equal("n=42", text.Data);
            // ToString shows the state and, once fulfilled, the value.
            Assert.Equal("[State: Fulfilled; Data: 42]", doubled.ToString());
        }

        [Fact]
        public void RejectionSkipsThenAndReachesCatchAndRecover()
        {
            var source = new Pending<int>();
            Exception caught = null;
            var thenCalled = false;

            // The rejection passes over Then without calling its handler and reaches Catch, which
            // leaves the chained promise rejected.
            var chained = source.Promise.Then(v => { thenCalled = true; return v; }).Catch(e => caught = e);
            // Recover maps the error to a plain value and RecoverP to a promise, and the handlers
            // attached to the same source all see the one rejection.
            var recovered = source.Promise.Recover(e => -1);
            var recoveredP = source.Promise.RecoverP(e => Promise.Resolved(-2));
            source.Reject(new InvalidOperationException("boom"));

            Assert.False(thenCalled);
            Assert.Equal("boom", caught.Message);
            Assert.True(chained.HasError);
            Assert.Equal(-1, recovered.Data);
            Assert.Equal(-2, recoveredP.Data);
            // Reading Data of a rejected promise rethrows the error with its own type.
            Assert.Throws<InvalidOperationException>(() => chained.Data);
        }

        [Fact]
        public void MisuseIsRefused()
        {
            var source = new Pending<int>();

            // Data is refused while the promise is pending, and Then is refused for a handler that
            // returns a promise, which goes through ThenP instead.
            Assert.Throws<Exception>(() => source.Promise.Data);
            Assert.Throws<Exception>(() => source.Promise.Then(v => Promise.Resolved(v)));
            source.Resolve(1);
            // A promise that is already settled can be neither resolved nor rejected again.
            Assert.Throws<Exception>(() => source.Resolve(2));
            Assert.Throws<Exception>(() => source.Reject(new Exception()));
        }

        [Fact]
        public void ReadyMadePromises()
        {
            Assert.Equal("x", Promise.Resolved("x").Data);
            Assert.Equal("gone", Promise.Rejected<int>("gone").Error.Message);
            Assert.True(Promise.Rejected<int>(new Exception()).HasError);
        }

        [Fact]
        public void SyncWaitsForAllSettledAndAllCollectsResults()
        {
            var first = new Pending<int>();
            var second = new Pending<int>();

            var sync = Promise.Sync(first.Promise, second.Promise);
            var all = Promise.All(first.Promise, second.Promise);
            first.Resolve(1);
            // Sync waits until every input is settled, not only the first.
            Assert.False(sync.IsDone);
            second.Resolve(2);

            Assert.True(sync.IsDone);
            Assert.Equal(new[] { 1, 2 }, all.Data);
            // Sync over an empty array resolves at once with a count of zero.
            Assert.Equal(0, Promise.Sync(new IPromise[0]).Data.ResolvedCount);

            var failing = new Pending<int>();
            var syncWithError = Promise.Sync(failing.Promise);
            var allWithError = Promise.All(failing.Promise, Promise.Resolved(3));
            failing.Reject(new Exception("no"));
            // Sync also completes when an input is rejected, while All takes that rejection as its
            // own error.
            Assert.True(syncWithError.IsDone);
            Assert.Equal("no", allWithError.Error.Message);
        }

        [Fact]
        public void AllKeepsTheListedOrderAndTakesTheFirstRejection()
        {
            var first = new Pending<int>();
            var second = new Pending<int>();
            var all = Promise.All(first.Promise, second.Promise);
            second.Resolve(2);
            first.Resolve(1);
            // Values come back in the order the promises were listed, whatever order they resolved
            // in: 1, 2 even though 2 resolved first.
            Assert.Equal(new[] { 1, 2 }, all.Data);

            var failing = new Pending<int>();
            var alsoFailing = new Pending<int>();
            var allWithErrors = Promise.All(failing.Promise, alsoFailing.Promise);
            failing.Reject(new Exception("first"));
            alsoFailing.Reject(new Exception("second"));
            // Only the first rejection is kept, and the later "second" is ignored.
            Assert.Equal("first", allWithErrors.Error.Message);
        }

        [Fact]
        public void ThrowingThenHandlerRejectsItsPromiseAndLaterHandlersRun()
        {
            var source = new Pending<int>();
            var laterRan = false;

            // A throwing handler rejects only its own chained promise; other handlers on the same
            // source still run.
            var chained = source.Promise.Then<int>(v => { throw new InvalidOperationException("bad"); });
            source.Promise.OnResolved(v => laterRan = true);
            source.Resolve(1);

            Assert.Equal("bad", chained.Error.Message);
            Assert.True(laterRan);
        }
    }
}
