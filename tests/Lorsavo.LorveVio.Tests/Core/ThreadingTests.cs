/*
 * Exercises the threading helpers. A dispatcher holds actions queued from any thread until its
 * owner drains the queue, and a fixed-size worker pool reports tasks that fail. Promises settle
 * either on a worker or, for the Unity variant, only once the main thread steps the host. Device
 * info is checked for the values it reports under the test host.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.SystemUtils;
using Lorsavo.LorveVio.Core.Threading;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Core
{
    public class ThreadingTests : EngineTest
    {
        class HostBehaviour : MonoBehaviour { }

        [Fact]
        public void DispatcherRunsQueuedActionsOnTheCallingThread()
        {
            var dispatcher = new Dispatcher();
            var threads = new List<int>();
            // The action is queued from another thread, and Join makes sure it was queued before
            // the asserts run.
            var worker = new Thread(() => dispatcher.Dispatch(() => threads.Add(Thread.CurrentThread.ManagedThreadId)));
            worker.Start();
            worker.Join();

            Assert.Empty(threads);
            dispatcher.ExecuteQueue();
            // A second ExecuteQueue checks that the first call drained the queue: the action ran
            // once, on this thread.
            dispatcher.ExecuteQueue();

            Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, threads);
        }

        [Fact]
        public void ThreadPoolRunsTasksAndReportsFinishedAndFailed()
        {
            var pool = new SimpleThreadPool(2);
            // mostRunning records the peak number of tasks running at once. With two workers and
            // four 300 ms tasks it must be exactly 2, so the workers overlap and the limit holds.
            int sum = 0, running = 0, mostRunning = 0;
            SimpleThreadPoolItem failed = null;
            
            pool.PoolItemFailedEvent += (s, item) => failed = item;
            for (int i = 1; i <= 4; i++)
                pool.EnqueueTask(d =>
                {
                    int now = Interlocked.Increment(ref running);
                    // The lock keeps the read, compare and write of the peak together when both
                    // workers update it.
                    lock (pool) mostRunning = Math.Max(mostRunning, now);
                    Thread.Sleep(300);
                    Interlocked.Decrement(ref running);
                    Interlocked.Add(ref sum, (int)d);
                }, i);
            // The fifth task throws, and the pool reports it through PoolItemFailedEvent. The
            // other tasks still add up to 1+2+3+4 = 10.
            pool.EnqueueTask(d => { throw new InvalidOperationException("task"); });

            pool.Start();
            pool.WaitAll();
            pool.Stop();

            Assert.Equal(10, sum);
            Assert.Equal(2, mostRunning);
            Assert.Equal(0, pool.ItemsTodo);
            Assert.Equal("task", failed.Exception.Message);
            Assert.True(pool.HadAnyException());
            pool.ClearFinished();
            Assert.Equal(0, pool.Finished);
        }

        [Fact]
        public void ThreadedPromisesSettleOnTheWorkerOrThroughTheDispatcher()
        {
            var onWorker = ThreadedPromise<int>.CreateThreaded((resolve, reject) => resolve(Thread.CurrentThread.ManagedThreadId));
            // The promise resolves on a worker, so the test waits up to 5 s for IsDone before
            // reading Data.
            SpinWait.SpinUntil(() => onWorker.IsDone, 5000);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, onWorker.Data);

            var provider = UnityProvider.Create(new GameObject("host").AddComponent<HostBehaviour>());
            IoCContainer.Initialize(c => c.Register<IUnityProvider>(provider));
            var resolvedOn = -1;
            var onMain = ThreadedUnityPromise<string>.CreateThreaded((resolve, reject) => resolve("done"));
            var failing = ThreadedUnityPromise<string>.CreateThreaded((resolve, reject) => { throw new Exception("worker"); });
            onMain.OnResolved(v => resolvedOn = Thread.CurrentThread.ManagedThreadId);
            // The worker has had time to finish, yet the promise must stay pending until Host.Step
            // runs on this thread, and the OnResolved callback then runs here too.
            Thread.Sleep(200);
            Assert.False(onMain.IsDone);

            Host.Step();

            Assert.Equal("done", onMain.Data);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, resolvedOn);
            Assert.Equal("worker", failing.Error.Message);
        }

        [Fact]
        public void DeviceInfoReportsUnknownPowerAndNoBundle()
        {
            var provider = UnityProvider.Create(new GameObject("host").AddComponent<HostBehaviour>());
            IDeviceInfo info = new DeviceInfo(provider);
            var changes = 0;
            EventHandler<PowerStateEventArgs> handler = (s, e) => changes++;

            info.PowerStateEvent += handler;
            Host.Step(3);
            info.PowerStateEvent -= handler;

            // Three frames raise no power event, the state stays Unknown, and the bundle fields
            // return fixed fallback text.
            Assert.Equal(0, changes);
            Assert.Equal(PowerState.Unknown, info.PowerState);
            Assert.Equal("bundle version not available", info.BundleVersion);
            Assert.Equal("bundle identifier not available", info.BundleIdentifier);
        }
    }
}
