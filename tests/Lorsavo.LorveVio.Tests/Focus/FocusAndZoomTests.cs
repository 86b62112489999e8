/*
 * Tests focus, zoom and scene actions on top of ModuleTest, whose Add, StateManager, S and Count
 * helpers build the scene and read the log. The first test has ScreenRelativeObjectRotatorZoom let
 * a rotator run only while a FocusPoint is focused. The second test checks that
 * ZoomFactorMemorizer restores each state's zoom and that the pinch driver is off while a state
 * transition runs. The third test invokes each action type directly, with With setting the private
 * fields of an action by reflection first.
 */
using System.Collections.Generic;
using System.Reflection;
using Lorsavo.LorveVio.Core.Events;
using Lorsavo.LorveVio.Experience.FocusManagement;
using Lorsavo.LorveVio.Experience.Hotspot;
using Lorsavo.LorveVio.Experience.ModuleCombination;
using Lorsavo.LorveVio.Experience.ObjectRotation;
using Lorsavo.LorveVio.Experience.ScreenSpaceZooming;
using Lorsavo.LorveVio.Experience.UI;
using Lorsavo.LorveVio.Tests.StateManagement;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Focus
{
    public class FocusAndZoomTests : ModuleTest
    {
        /// <summary>
        /// Fields are name/value pairs, so the loop steps by two. A name that is not a private
        /// instance field of T makes GetField return null and SetValue throw.
        /// </summary>
        static T With<T>(T action, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
                typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(action, fields[i + 1]);
            return action;
        }

        [Fact]
        public void RotatorZoomRotatesOnlyWhileFocusedAndEasesBackOnUnfocus()
        {
            var camera = Add<Camera>("camera");
            camera.tag = "MainCamera";
            var focus = Add<FocusManager>("focus", "transitionTime", 0.4f);
            var point = Add<FocusPoint>("point");
            var model = new GameObject("model").transform;
            var go = new GameObject("rotator");
            go.SetActive(false);
            var rotator = go.AddComponent<ScreenRelativeObjectRotator>();
            Host.SetSerializedFields(rotator, "modelToRotate", model);
            Host.SetSerializedFields(go.AddComponent<ScreenRelativeObjectRotatorZoom>(), "focusPoint", point);
            go.SetActive(true);
            Host.Step();
            // Before any focus, the zoom component keeps the rotator disabled.
            Assert.False(rotator.enabled);

            focus.Focus(point);
            // Two frames into the 0.4 transition the rotator is still off; after five frames the
            // focus is reached and rotation is enabled.
            Host.Step(2);
            Assert.False(rotator.enabled);
            Host.Step(3);
            Assert.True(rotator.enabled);

            model.localRotation = Quaternion.Euler(0f, 90f, 0f);
            // UnFocus disables the rotator at once. The model then eases from its 90-degree turn
            // back to identity over the transition, and no point stays focused.
            focus.UnFocus();
            Assert.False(rotator.enabled);
            Host.Step(2);
            Assert.InRange(Quaternion.Angle(model.localRotation, Quaternion.identity), 1f, 89f);
            Host.Step(3);
            Assert.Equal(0f, Quaternion.Angle(model.localRotation, Quaternion.identity), 3);
            Assert.Null(focus.GetCurrentFocusPointReference());
        }

        [Fact]
        public void ZoomIsRememberedPerStateAndInputIsOffDuringTransitions()
        {
            var states = StateManager(0, 1, 1, 0);
            var zoom = Add<ScreenSpaceZoom>("zoom");
            var driver = Add<ScreenSpaceZoomDriver>("pinch");
            Add<ZoomFactorMemorizer>("memorizer");
            states.RegisterNeed(S(0), S(1), 0.4f, (m, t, a) => { });
            states.RegisterNeed(S(1), S(0), 0.4f, (m, t, a) => { });
            // Scale 2 shows half the screen, so the height is 0.5. Centred at 0.5 + 0.1, the rect
            // starts at x = 0.6 - 0.25 = 0.35.
            zoom.AnimateTo(0f, 2f, new Vector2(0.1f, 0f));
            Assert.Equal(0.35f, zoom.ZoomRect.x, 5);
            Assert.Equal(0.5f, zoom.ZoomRect.height, 5);

            states.QueueStateTransition(S(1));
            Host.Step(3);
            Assert.False(driver.enabled);
            // Three frames into the 0.4 transition, input is off and the scale is part way back
            // toward 1.
            Assert.InRange(zoom.Scale, 1.01f, 1.99f);
            Host.Step(3);
            Assert.True(driver.enabled);
            // State 1 has no remembered zoom, so it ends at scale 1 with a zero centre. Returning
            // to state 0 restores scale 2 and centre (0.1, 0).
            Assert.Equal(1f, zoom.Scale);
            Assert.Equal(Vector2.zero, zoom.Center);

            states.QueueStateTransition(S(0));
            Host.Step(6);
            Assert.Equal(2f, zoom.Scale);
            Assert.Equal(new Vector2(0.1f, 0f), zoom.Center);
        }

        [Fact]
        public void ActionsFocusOpenHotspotsToggleButtonGroupsAndRunEvents()
        {
            var focus = Add<FocusManager>("focus", "transitionTime", 0f);
            var point = Add<FocusPoint>("point");
            var manager = Add<HotspotManager>("hotspots");
            var first = Add<HotspotTransitionController>("first");
            var second = Add<HotspotTransitionController>("second");
            first.transform.SetParent(manager.transform);
            second.transform.SetParent(manager.transform);
            var opener = Add<HotspotOpenerButton>("opener", "hotspotTransitionController", second);
            opener.transform.SetParent(manager.transform);
            var group = Add<ButtonGroupFader>("buttons");
            var ran = new List<string>();
            var unityEvent = new UnityEventAction();
            unityEvent.AddListener(() => ran.Add("listener"));
            manager.OpenHotspot(first);

            // The debug action only logs; the Count check at the end expects exactly one such
            // line.
            new DebugActionEvent().Invoke();
            With(new FocusPointAction(), "focusPoint", point).Invoke();
            Assert.Same(point, focus.GetCurrentFocusPointReference());
            // A FocusPointAction without a point unfocuses.
            new FocusPointAction().Invoke();
            Assert.Null(focus.GetCurrentFocusPointReference());
            // Opening through the opener closes the hotspot that was open, so only the second is
            // on screen.
            With(new OpenHotspotAction(), "hotspotOpener", opener).Invoke();
            Assert.False(first.IsOnScreen);
            Assert.True(second.IsOnScreen);
            var toggle = With(new ButtonGroupAction(), "buttonGroup", group);
            // The action toggles the group: the first invoke fades it in to alpha 1, and the
            // second fades it out to 0.
            toggle.Invoke();
            Host.Step(5);
            Assert.Equal(1f, group.GetComponent<CanvasGroup>().alpha);
            toggle.Invoke();
            Host.Step(5);
            Assert.Equal(0f, group.GetComponent<CanvasGroup>().alpha);
            unityEvent.Invoke();

            Assert.Equal(1, Count("Invoke debug action"));
            Assert.Equal(new[] { "listener" }, ran);
        }
    }
}
