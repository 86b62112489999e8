/*
 * Covers the shared plumbing: the IoC container filling [Inject] fields, the MatchMaker tracking
 * Module components as they appear and are destroyed, the logger named after its class together
 * with a console forwarder, and the frame events and dispatcher of UnityProvider. Each container
 * test first calls IoCContainer.Initialize and registers its MatchMaker there, before the objects
 * that need it exist. The logger test detaches its console handler in a finally block, so later
 * tests don't receive its forwarded lines.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Core
{
    public class PlumbingTests : EngineTest
    {
        interface IService { }
        class Service : IService { }

        class Base
        {
            /// <summary>
            /// A protected field declared on the base type, so BuildUp has to reach fields
            /// inherited by the object it fills.
            /// </summary>
            [Inject] protected MatchMaker matchMaker;
            public MatchMaker MatchMaker { get { return matchMaker; } }
        }

        class Derived : Base
        {
            /// <summary>
            /// Takes the instance registered under the name "other", while the unnamed field below
            /// gets the default IService registration.
            /// </summary>
            [Inject(Name = "other")] IService named = null;
            [Inject] IService unnamed = null;
            /// <summary>
            /// Only IService is registered, not the Service class itself, so this field is expected
            /// to stay null.
            /// </summary>
            [Inject] Service unregistered = null;
            public IService Named { get { return named; } }
            public IService Unnamed { get { return unnamed; } }
            public Service Unregistered { get { return unregistered; } }
        }

        /// <summary>
        /// Module subclass that records whether ModuleAwake ran.
        /// </summary>
        class Found : Module
        {
            public bool Awoken;
            public override void ModuleAwake() { Awoken = true; }
        }

        [Fact]
        public void BuildUpFillsInheritedAndNamedFieldsFromRegisteredServices()
        {
            var matchMaker = new MatchMaker();
            var other = new Service();
            IoCContainer.Initialize(c =>
            {
                c.Register(matchMaker);
                c.Register<IService>(new Service());
                c.Register<IService>(other, "other");
            });
            var target = new Derived();

            IoCContainer.Instance.BuildUp(target);

            Assert.Same(matchMaker, target.MatchMaker);
            Assert.Same(other, target.Named);
            Assert.NotSame(other, target.Unnamed);
            Assert.Null(target.Unregistered);
            Assert.True(IoCContainer.IsInitialized);
            Assert.False(IoCContainer.Instance.CanResolve<Service>());
        }

        [Fact]
        public void ModulesRegisterAndAreFoundBeforeAndAfterTheyAppear()
        {
            var matchMaker = new MatchMaker();
            IoCContainer.Initialize(c => c.Register(matchMaker));
            var found = new List<object>();
            var removed = new List<object>();

            // early exists before the checker is added and late appears after it, yet both are
            // reported in creation order, so a checker also reports modules already present.
            var early = new GameObject("early").AddComponent<Found>();
            matchMaker.AddModuleChecker<Found>((s, e) => found.Add(e.Object));
            matchMaker.SubscribeToObjectRemovedEvent<Found>((s, e) => removed.Add(e.Object));
            var late = new GameObject("late").AddComponent<Found>();

            Assert.True(early.Awoken);
            Assert.Equal(new object[] { early, late }, found);
            Assert.Same(late, matchMaker.GetSingle<Found>("late"));
            // Asking for a type that was never registered gives null rather than an exception.
            Assert.Null(matchMaker.GetSingle<PlumbingTests>());

            // Destroy takes effect at the end of the frame, so removal is checked only after a
            // step.
            Object.Destroy(early.gameObject);
            Host.Step();

            Assert.Equal(new object[] { late }, matchMaker.GetMultiple<Found>());
            Assert.Single(removed);
        }

        [Fact]
        public void LoggerForwardedBackFromTheConsoleIsWrittenOnce()
        {
            var log = LoggerFactory.GetLoggerForClass();
            var lines = new List<string>();
            // Writes every console message back through the logger; the expected lines show the
            // WARN copy reaches the console once and is not forwarded again.
            Application.LogCallback forward = (condition, stack, type) => { lines.Add(condition); log.Warn(condition); };
            Application.logMessageReceived += forward;
            try
            {
                Debug.LogWarning("outside");
                log.Info("inside");
            }
            finally
            {
                Application.logMessageReceived -= forward;
            }

            // The logger takes the calling class's name without a namespace.
            Assert.Equal("PlumbingTests", log.Name);
            Assert.Equal(new[] { "outside", "WARN [PlumbingTests] outside", "INFO [PlumbingTests] inside" }, lines);
        }

        [Fact]
        public void UnityProviderRunsFrameEventsAndDispatchedWork()
        {
            var host = new GameObject("host").AddComponent<Found>();
            var provider = UnityProvider.Create(host);
            var events = new List<string>();
            provider.UpdateEvent += () => events.Add("update");
            provider.ScreenChangedEvent += (s, e) => events.Add("screen");
            provider.ApplicationPauseEvent += (s, e) => events.Add("pause " + e.IsPaused);
            provider.Dispatcher.Dispatch(() => events.Add("dispatched"));

            Host.Step();
            Host.SetScreenSize(600, 800);
            Host.Step();
            Host.SetPaused(true);

            // Work dispatched before the first step runs ahead of that step's update, the screen
            // change comes before the second update, and the pause is reported at once, with no
            // step in between.
            Assert.Equal(new[] { "dispatched", "update", "screen", "update", "pause True" }, events);
            Assert.Same(host.transform, provider.CreateChild("child").transform.parent);
        }
    }
}
