/*
 * Exercises Fader, a time-driven fade that reports every frame through FadeInEvent and
 * FadeOutEvent. Each test builds a fader on a fresh runner object with NewFader, advances frames
 * with Host.Step and inspects stored snapshots of the event arguments. The tests cover a full
 * fade-in along an ease-in-out curve and a fade-out that takes over mid-fade from the value
 * reached. They also cover fades into the current state that end at once, SetFaderValue halting a
 * running fade, and fades chained from end callbacks.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.ObjectFader;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Faders
{
    public class FaderTests
    {
        static Fader NewFader(List<Ev> events)
        {
            Host.Reset();
            Host.FrameStep = 0.1f;
            var fader = Fader.Create(new GameObject("runner").AddComponent<MonoBehaviour>());
            // Handlers store copies, so each list entry keeps the values of that raise whatever
            // happens to the arguments object afterwards.
            fader.FadeInEvent += (s, e) => events.Add(Copy(e));
            fader.FadeOutEvent += (s, e) => events.Add(Copy(e));
            return fader;
        }

        class Ev
        {
            public FadeState FadeState;
            public float FadeValue, FadeTime, Duration;
        }

        static Ev Copy(FadeEventArgs e)
        {
            return new Ev { FadeState = e.FadeState, FadeValue = e.FadeValue, FadeTime = e.FadeTime, Duration = e.Duration };
        }

        [Fact]
        public void FadeInFollowsTheCurveOverItsDurationThenEndsAndCallsBack()
        {
            var events = new List<Ev>();
            var fader = NewFader(events);
            int ended = 0;
            // The callback also checks that the FadedIn event has already been raised by the time
            // the end callback runs.
            fader.FadeIn(1f, () => { ended++; Assert.Equal(FadeState.FadedIn, events[events.Count - 1].FadeState); });
            Host.Step(15);

            var curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            Assert.Equal(1, ended);
            Assert.Equal(FadeState.FadedIn, fader.FadeState);
            Assert.Equal(1f, fader.FadeValue);
            var last = events[events.Count - 1];
            Assert.Equal(FadeState.FadedIn, last.FadeState);
            Assert.Equal(1f, last.Duration);
            for (int i = 0; i < events.Count - 1; i++)
            {
                Assert.Equal(FadeState.FadingIn, events[i].FadeState);
                Assert.Equal(curve.Evaluate(events[i].FadeTime), events[i].FadeValue, 4);
                Assert.True(events[i].FadeTime < 1f);
                if (i > 0) Assert.True(events[i].FadeValue >= events[i - 1].FadeValue);
            }
            // With a 0.1 frame step, a one-second fade spans about ten frames, so the range allows
            // one frame either way at the ends.
            Assert.InRange(events.Count, 10, 12);
        }

        [Fact]
        public void FadeOutInterruptingAFadeInContinuesFromTheSameValue()
        {
            var events = new List<Ev>();
            var fader = NewFader(events);
            fader.FadeIn(1f);
            Host.Step(4);
            // This is the value reached after four frames; the fade-out must start from it, and
            // its first event is raised during the FadeOut call itself.
            float reached = events[events.Count - 1].FadeValue;
            events.Clear();

            fader.FadeOut(1f);
            Assert.Equal(FadeState.FadingOut, events[0].FadeState);
            Assert.Equal(reached, events[0].FadeValue, 4);
            // A full one-second fade-out would not end within six 0.1 frames, so reaching FadedOut
            // shows that the fade-out is shortened by the value already reached.
            Host.Step(6);
            Assert.Equal(FadeState.FadedOut, fader.FadeState);
            Assert.Equal(0f, fader.FadeValue);
        }

        [Fact]
        public void FadesIntoTheStateItIsInEndAtOnceAndSetFaderValueStopsAFade()
        {
            var events = new List<Ev>();
            var fader = NewFader(events);
            bool called = false;
            // A fresh fader is already faded out, so FadeOut ends at once: the callback runs and a
            // FadedOut event is raised before the call returns.
            fader.FadeOut(1f, () => called = true);
            Assert.True(called);
            Assert.Equal(FadeState.FadedOut, events[0].FadeState);

            fader.FadeIn(1f);
            Host.Step(2);
            // Jumping to FadedIn sets the value to 1 and stops the running fade; the unchanged
            // event count over five more frames shows that no fade frame still runs.
            fader.SetFaderValue(FadeState.FadedIn, 2f);
            int count = events.Count;
            Host.Step(5);
            Assert.Equal(count, events.Count);
            Assert.Equal(FadeState.FadedIn, fader.FadeState);
            Assert.Equal(1f, fader.FadeValue);

            called = false;
            fader.FadeIn(1f, () => called = true);
            Assert.True(called);
            Assert.Equal(FadeState.FadedIn, events[events.Count - 1].FadeState);
        }

        [Fact]
        public void AFadeStartedByAnEndCallbackCallsItsOwnCallbackAndCanBeStopped()
        {
            var events = new List<Ev>();
            var fader = NewFader(events);
            int outEnded = 0;
            // The fade-out begun inside the fade-in's end callback runs to its own end and calls
            // its own callback exactly once.
            fader.FadeIn(0.5f, () => fader.FadeOut(0.5f, () => outEnded++));
            Host.Step(15);
            Assert.Equal(FadeState.FadedOut, fader.FadeState);
            Assert.Equal(1, outEnded);

            fader.FadeIn(0.5f, () => fader.FadeOut(1f));
            Host.Step(8);
            Assert.Equal(FadeState.FadingOut, fader.FadeState);
            // Eight frames after a 0.5 fade-in, the chained fade-out is running; SetFaderValue
            // must also stop a fade that was started from a callback.
            fader.SetFaderValue(FadeState.FadedIn, 1f);
            int count = events.Count;
            Host.Step(15);
            Assert.Equal(count, events.Count);
            Assert.Equal(FadeState.FadedIn, fader.FadeState);
        }
    }
}
