/*
 * Exercises GlobalStateManager's path-finding transitions: the route it picks by registered need
 * durations, queued transitions, and the components that queue a state from clicks and actions. It
 * also covers focus-point and behaviour listeners that react to states, and the brute-force path
 * finder on its own. Watched records each transition's start and end with the game time, which
 * tests compare against exact sequences at the host's frame step.
 */
using System.Collections.Generic;
using System.Reflection;
using Lorsavo.LorveVio.Core.Events;
using Lorsavo.LorveVio.Experience;
using Lorsavo.LorveVio.Experience.FocusManagement;
using Lorsavo.LorveVio.Experience.StateManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.StateManagement
{
    public class GlobalStateManagerTests : ModuleTest
    {
        readonly List<string> events = new List<string>();

        GlobalStateManager Watched(GlobalStateManager states)
        {
            // Times are rounded to one decimal so that frame-step arithmetic can be compared as
            // text.
            states.StateChangeStartedEvent += (from, to) => events.Add("start " + from.stateID + ">" + to.stateID + " at " + Time.time.ToString("0.0"));
            states.StateChangedEndedEvent += (from, to) => events.Add("end " + from.stateID + ">" + to.stateID + " at " + Time.time.ToString("0.0"));
            return states;
        }

        [Fact]
        public void MovesAlongTheShortestLegalPathTimingEachTransitionWithItsNeeds()
        {
            var states = Watched(StateManager(0, 1, 1, 3, 0, 2, 2, 3));
            var calls = new List<string>();
            // The route through state 1 needs 1 + 1 = 2 s and the route through 2 needs 0.3 + 0.2
            // = 0.5 s, so the manager must take 0>2>3 and never call the needs via 1.
            states.RegisterNeed(S(0), S(1), 1f, (max, t, a) => calls.Add("0>1 " + a));
            states.RegisterNeed(S(1), S(3), 1f, (max, t, a) => calls.Add("1>3 " + a));
            states.RegisterNeed(S(0), S(2), 0.3f, (max, t, a) => calls.Add("0>2 " + a + " " + max));
            states.RegisterNeed(S(2), S(3), 0.2f, (max, t, a) => calls.Add("2>3 " + a), 1);
            var inEnd = Add<Marker>("end only");
            Add<StateChangeListenerBehaviours>("listener", "activeStates", new[] { S(3) }, "behaviours", new Behaviour[] { inEnd });
            // The listener keeps the marker disabled until the current state is one of its active
            // states.
            Assert.False(inEnd.enabled);

            Assert.True(states.QueueStateTransition(S(3)));
            Host.Step(12);

            Assert.Equal(new[] { "start 0>2 at 0.1", "end 0>2 at 0.5", "start 2>3 at 0.5", "end 2>3 at 0.8" }, events);
            Assert.Equal("0>2 Start 0.3", calls[0]);
            Assert.Contains("0>2 Update 0.3", calls);
            // Each need callback reports Start, Update and Finished in order, and the next
            // transition's Start directly follows the previous Finished.
            Assert.Equal(new[] { "0>2 Finished 0.3", "2>3 Start", "2>3 Update", "2>3 Finished" }, calls.GetRange(calls.IndexOf("0>2 Finished 0.3"), 4));
            Assert.DoesNotContain(calls, c => c.StartsWith("0>1") || c.StartsWith("1>3"));
            Assert.Equal(S(3), states.CurrentState);
            Assert.True(inEnd.enabled);
        }

        [Fact]
        public void ATransitionQueuedBehindOthersStartsFromTheQueuesLastState()
        {
            var states = Watched(StateManager(0, 2, 2, 3, 3, 1));
            Assert.True(states.QueueStateTransition(S(3)));
            Assert.True(states.QueueStateTransition(S(1)));
            // The second target is routed from 3, the last state already queued, not from the
            // current 0, so the queue holds the expanded path 2, 3, 1.
            Assert.Equal(new[] { S(2), S(3), S(1) }, states.Queue);

            Host.Step(2);

            // With no needs registered, each transition starts and ends at the same game time, so
            // all three complete at 0.1.
            Assert.Equal(new[] { "start 0>2 at 0.1", "end 0>2 at 0.1", "start 2>3 at 0.1", "end 2>3 at 0.1", "start 3>1 at 0.1", "end 3>1 at 0.1" }, events);
            Assert.Equal(S(1), states.CurrentState);
        }

        [Fact]
        public void ClicksAndActionsQueueTheirStateAndAnIllegalTargetLogsItsError()
        {
            var states = StateManager(0, 1, 1, 2);
            var button = Add<Button>("to detail");
            Host.SetSerializedFields(button.gameObject.AddComponent<SetStateOnClick>(), "stateNew", S(1));
            var tapped = Add<SetStateOnClick>("to end", "stateNew", S(3));
            var action = new ChangeStateAction();
            // The action's target field is private, so reflection sets it.
            typeof(ChangeStateAction).GetField("activateState", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(action, S(2));

            button.onClick.Invoke();
            Host.Step();
            Assert.Equal(S(1), states.CurrentState);
            action.Invoke();
            Host.Step();
            Assert.Equal(S(2), states.CurrentState);
            Assert.Equal(1, Count("Change State Overview"));

            var tap = new PointerEventData(null);
            tapped.OnPointerDown(tap);
            // Pointer down followed by click counts as a tap; state 3 has no path from 2, so an
            // error is logged and the state stays at 2.
            tapped.OnPointerClick(tap);
            Host.Step();

            Assert.Equal(1, Count("Transition (Pathfinding) to state 'End' is not possible"));
            Assert.Equal(S(2), states.CurrentState);
        }

        [Fact]
        public void AFocusPointListenerFocusesOnItsTransitionsForTheFocusTime()
        {
            var camera = Add<Camera>("camera");
            var focus = Add<FocusManager>("focus", "focusCamera", camera, "transitionTime", 0.5f);
            var point = new GameObject("point");
            // The point is configured while inactive, so its listener starts with the transitions
            // already set.
            point.SetActive(false);
            point.transform.position = new Vector3(0f, 2f, -4f);
            var focusPoint = point.AddComponent<FocusPoint>();
            Host.SetSerializedFields(point.AddComponent<StateChangeListenerFocusPoint>(), "focusOnTransitions",
                new[] { new StateRefTransition { stateFrom = S(0), stateTo = S(1) } });
            point.SetActive(true);
            var states = Watched(StateManager(0, 1));

            states.QueueStateTransition(S(1));
            Host.Step(3);
            Assert.Same(focusPoint, focus.GetCurrentFocusPointReference());
            Assert.Equal(FocusManager.TransitionState.Transitioning, focus.GetTransitionState());
            Host.Step(5);

            // The focus manager's 0.5 s transition time becomes the transition's active duration,
            // so the end is logged at 0.7 and the camera finishes at the point's position.
            Assert.Equal(0.5f, states.TransitionActiveDuration);
            Assert.Equal(new[] { "start 0>1 at 0.1", "end 0>1 at 0.7" }, events);
            Assert.Equal(FocusManager.TransitionState.Active, focus.GetTransitionState());
            Assert.Equal(new Vector3(0f, 2f, -4f), camera.transform.position);
        }

        [Fact]
        public void ListenersFoundBeforeTheManagerSeeItsStartState()
        {
            var inOverview = Add<Marker>("overview only");
            Add<StateChangeListenerBehaviours>("listener", "activeStates", new[] { S(2) }, "behaviours", new Behaviour[] { inOverview });
            Assert.False(inOverview.enabled);
            // The listener exists before the manager is created with start state 2, and the
            // manager enables its behaviour on creation without any transition.
            startState = 2;

            StateManager(2, 3);

            Assert.True(inOverview.enabled);
        }

        [Fact]
        public void ShortestPathPrefersLessTimeThenFewerStepsAndNoneWithoutConnection()
        {
            var paths = new BruteForceNodePathFinding();
            paths.SetConnection(0, 1, 1f);
            paths.SetConnection(1, 3, 1f);
            paths.SetConnection(0, 2, 0.5f);
            paths.SetConnection(2, 4, 0.5f);
            paths.SetConnection(4, 3, 0.5f);
            paths.SetConnection(3, 0, 0f);
            // Routes 0>1>3 cost 2 and 0>2>4>3 cost 1.5; the 3>0 connection adds no further route
            // to 3, and the cheaper route wins.
            Assert.Equal(2, paths.GetPaths(0, 3).Count);
            Assert.Equal(new[] { 0, 2, 4, 3 }, paths.GetShortestPath(0, 3));

            paths.SetConnection(0, 3, 1.5f);
            // A direct 0>3 costing 1.5 ties on time and wins with fewer steps; with no connection
            // to 5 the result is null.
            Assert.Equal(new[] { 0, 3 }, paths.GetShortestPath(0, 3));
            Assert.Null(paths.GetShortestPath(3, 5));
        }

        /// <summary>
        /// An empty behaviour whose enabled flag shows what the listeners switched.
        /// </summary>
        class Marker : MonoBehaviour { }
    }
}
