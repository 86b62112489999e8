/*
 * Tests the IdleDetector inside the running app. Once the timeout passes without activity, it
 * reports idle, and it reports activity with the idle duration when a touch comes or when the fake
 * tracker shows a snapshot. Each signal can be switched off by its own check flag. StartDetector
 * sets a one-second timeout and taps once, so the timings count from that tap.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Experience.ScreenSaver;
using Lorsavo.LorveVio.Tests.SettingsWindows;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.ScreenSaver
{
    public class IdleDetectorTests : SettingsWindowTest
    {
        readonly List<string> events = new List<string>();
        IdleDetector detector;
        FakeTracker fake;

        // An idle detector in the running app, whose fake tracker replays the sample snapshot.
        void StartDetector()
        {
            Start("apps/two-scenes.xml");
            Input.touchSupported = true;
            // The tracker resolved from IoC is a MetaTracker, and its current tracker is the fake
            // that steps through the sample snapshots.
            fake = (FakeTracker)((MetaTracker)IoCContainer.Instance.Resolve<ITracker>()).CurrentTracker;
            detector = new GameObject("IdleDetector").AddComponent<IdleDetector>();
            detector.IdleDetectedEvent += (s, e) => events.Add("idle");
            detector.ActivityDetectedEvent += (s, e) => events.Add("activity " + e.IdleDuration.ToString("0.0"));
            detector.SetTimeout(1f);
            // The timings below count from the end of a touch.
            Tap(Centre);
            events.Clear();
        }

        // Job 59: idle one timeout after the last touch, activity on the next touch or found target.
        [Fact]
        public void IdleAfterTheTimeoutWithoutTouchesActivityOnTheNextTouchOrTargetFound()
        {
            StartDetector();
            // 58 frames is just under the one-second timeout and 62 just over it, so the state
            // reads Activity first, then Idle after the idle event.
            Host.Step(58);
            events.Add(detector.State.ToString());
            Host.Step(4);
            events.Add(detector.State.ToString());
            Host.Step(30);
            // The tap ends idle and reports 0.6 seconds of idleness. After 70 frames the detector
            // is idle again, and the next snapshot ends idle after 0.2 seconds.
            Tap(Centre);
            Host.Step(70);
            fake.ShowNextSnapshot();
            Host.Step();

            Assert.Equal(new[] { "Activity", "idle", "Idle", "activity 0.6", "idle", "activity 0.2" }, events.ToArray());
            Assert.Equal(IdleDetector.IdleState.Activity, detector.State);
        }

        // A detector created later than its timeout after the start waits a full timeout before idle.
        [Fact]
        public void ADetectorCreatedAfterItsTimeoutIsIdleOnlyOneTimeoutLater()
        {
            Start("apps/two-scenes.xml");
            Host.Step(70);
            // The detector is created 70 frames after the start, and its timeout counts from its
            // own creation.
            detector = new GameObject("IdleDetector").AddComponent<IdleDetector>();
            detector.IdleDetectedEvent += (s, e) => events.Add("idle");
            detector.SetTimeout(1f);
            Host.Step(58);
            events.Add(detector.State.ToString());
            Host.Step(4);

            Assert.Equal(new[] { "Activity", "idle" }, events.ToArray());
        }

        [Fact]
        public void EachSignalCountsOnlyWithItsEnableFlag()
        {
            StartDetector();
            // With touches and found targets ignored, neither the tap nor the first snapshot ends
            // idle, so the state is still Idle.
            Set(detector, "checkTouch", false);
            Set(detector, "checkTargetFound", false);
            Host.Step(70);
            Tap(Centre);
            fake.ShowNextSnapshot();
            Host.Step();
            events.Add(detector.State.ToString());
            // With checkTargetLost on, the next snapshot counts as activity.
            Set(detector, "checkTargetLost", true);
            fake.ShowNextSnapshot();
            Host.Step();
            Host.Step(70);
            Set(detector, "checkTargetLost", false);
            // Now lost targets are ignored again and updated targets count, so the third snapshot
            // ends the second idle.
            Set(detector, "checkTargetUpdated", true);
            fake.ShowNextSnapshot();
            Host.Step();

            Assert.Equal(new[] { "idle", "Idle", "activity 0.2", "idle", "activity 0.2" }, events.ToArray());
        }
    }
}
