/*
 * Drives gestures by setting touches and the mouse frame by frame, then checks what the gesture
 * components log and what events they raise. The constructor builds an EventSystem object carrying
 * GestureInputModule and SortedGestureFilter, plus a Scene object carrying a PhysicsRaycaster, and
 * captures every logged message. Helpers place 100-pixel test objects under the scene and feed
 * finger positions one frame per step. Assertions pick log lines by prefix, so the exact message
 * text and the frame numbers inside it are part of what is checked. Private component fields are
 * set by reflection, on inactive objects where the value must be in place before the component is
 * enabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.MLC;
using TouchScript.InputSources;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Core
{
    /// <summary>
    /// Gestures driven by touches and mouse set through the engine stand-in's Input, through the scene's
    /// EventSystem with the GestureInputModule, as a running scene gets them.
    /// </summary>
    public class InputControllerTests : EngineTest
    {
        readonly List<string> log = new List<string>();
        readonly Transform scene;

        /// <summary>
        /// The log handler is attached before any object is created, so messages logged while the
        /// components start are captured too; Dispose detaches it because
        /// Application.logMessageReceived is static and would otherwise keep filling a finished
        /// test's list.
        /// </summary>
        public InputControllerTests()
        {
            Application.logMessageReceived += Record;
            var eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<GestureInputModule>();
            eventSystem.AddComponent<SortedGestureFilter>();
            scene = new GameObject("Scene").AddComponent<PhysicsRaycaster>().transform;
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= Record;
            base.Dispose();
        }

        void Record(string condition, string stackTrace, LogType type)
        {
            log.Add(condition);
        }

        /// <summary>
        /// Keeps arrival order, so a test can compare one component's whole sequence of messages.
        /// </summary>
        List<string> Logged(string prefix)
        {
            return log.Where(l => l.StartsWith(prefix)).ToList();
        }

        // An object whose rect of 100x100 pixels is centred on (x, y), below the scene's raycaster.
        static T Add<T>(Transform parent, string name, float x, float y) where T : Component
        {
            var go = new GameObject(name);
            var rect = go.AddComponent<RectTransform>();
            rect.SetParent(parent);
            rect.position = new Vector3(x, y, 0f);
            rect.sizeDelta = new Vector2(100f, 100f);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Searches only the non-public instance fields visible on the target's runtime type; a
        /// misspelt name yields a null FieldInfo and the call throws a NullReferenceException.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        // Each step holds the fingers at the given positions for one frame; null lifts a finger.
        static void Touches(params Vector2?[][] frames)
        {
            // Only the fingers listed in a frame are touched, so a finger index beyond a shorter
            // frame keeps its previous state.
            foreach (var frame in frames)
            {
                for (int finger = 0; finger < frame.Length; finger++)
                {
                    if (frame[finger].HasValue) Input.SetTouch(finger, frame[finger].Value);
                    else Input.EndTouch(finger);
                }
                Host.Step();
            }
        }

        /// <summary>
        /// Reads x, y pairs, one pair per finger, and a NaN x lifts that finger while its y is
        /// ignored: At(50, 100, NaN, 0) holds finger 0 at (50, 100) and lifts finger 1. With an odd
        /// count the last value is dropped.
        /// </summary>
        static Vector2?[] At(params float[] xy)
        {
            var fingers = new Vector2?[xy.Length / 2];
            for (int i = 0; i < fingers.Length; i++)
                fingers[i] = float.IsNaN(xy[2 * i]) ? (Vector2?)null : new Vector2(xy[2 * i], xy[2 * i + 1]);
            return fingers;
        }

        /// <summary>
        /// Empty behaviour that only hosts the UnityProvider in the native input test.
        /// </summary>
        class HostBehaviour : MonoBehaviour
        {
        }

        /// <summary>
        /// Two entries, one for each finger the gestures here use.
        /// </summary>
        static readonly Vector2?[] Lifted = { null, null };

        /// <summary>
        /// Two steps: finger 0 is down on the first and up on the second.
        /// </summary>
        static void Tap(float x, float y)
        {
            Touches(At(x, y), Lifted);
        }

        /// <summary>
        /// After the first press, the moves to 130 and to (150, 110) give Began and Updated, the
        /// frame where the finger stays still logs nothing, and lifting gives Ended.
        /// </summary>
        [Fact]
        public void OneFingerDragLogsBeganUpdatedEndedAndRaisesSceneDragEvents()
        {
            var dragTest = Add<DragTest>(scene, "Box", 100f, 100f);
            var states = new List<GestureState>();
            dragTest.gameObject.AddComponent<SceneDragBehaviour>().DragEvent += (s, e) => states.Add(e.DragEventData.State);

            Touches(At(100f, 100f), At(130f, 100f), At(150f, 110f), At(150f, 110f), Lifted);

            Assert.Equal(new[]
            {
                "DEBUG [DragTest] OnDrag: Box frame: 2 state: Began",
                "DEBUG [DragTest] OnDrag: Box frame: 3 state: Updated",
                "DEBUG [DragTest] OnDrag: Box frame: 5 state: Ended"
            }, Logged("DEBUG [DragTest]"));
            Assert.Equal("Began Updated Ended", string.Join(" ", states));
        }

        /// <summary>
        /// The first Double tap is followed by a 40-step pause, so only the next two taps in a row
        /// count as a double tap.
        /// </summary>
        [Fact]
        public void TapsLogOnTapOnceForClickTestAndOnlyForTwoQuickTapsForDoubleTapTest()
        {
            Add<ClickTest>(scene, "Click", 100f, 100f);
            Add<DoubleTapTest>(scene, "Double", 300f, 100f);

            Tap(100f, 100f);
            Tap(300f, 100f);
            Host.Step(40);
            Tap(300f, 100f);
            Tap(300f, 100f);

            Assert.Equal(new[] { "DEBUG [ClickTest] OnTap: Click frame: 2" }, Logged("DEBUG [ClickTest]"));
            // The steps add up as 2 + 2 + 40 + 2 + 2 = 48, so the double tap is reported on the
            // step where the second quick tap lifts.
            Assert.Equal(new[] { "DEBUG [DoubleTapTest] OnTap: Double frame: 48" }, Logged("DEBUG [DoubleTapTest]"));
        }

        /// <summary>
        /// The field is set while the object is inactive so that 0.2 is in place when the behaviour
        /// is enabled.
        /// </summary>
        [Fact]
        public void TapRulesAreTheDurationOfAPressAndOfTheGapAndTheCountStartsAnew()
        {
            var input = new GameObject("Input");
            input.SetActive(false);
            Set(input.AddComponent<InputSystemBehaviour>(), "tapDuration", 0.2f);
            input.SetActive(true);
            Add<ClickTest>(scene, "Click", 100f, 100f);
            Add<DoubleTapTest>(scene, "Double", 300f, 100f);

            // The finger is held for 16 steps before lifting, which the test expects to be too
            // long for a tap, so Click logs nothing.
            Touches(At(100f, 100f));
            Host.Step(15);
            Touches(Lifted);
            Tap(300f, 100f);
            Host.Step(40);
            Tap(300f, 100f);
            Tap(300f, 100f);
            // After the pause, the first two of these three taps make one double tap and the third
            // starts a new count instead of pairing with the second, so exactly one message is
            // logged.
            Tap(300f, 100f);

            Assert.Empty(Logged("DEBUG [ClickTest]"));
            Assert.Single(Logged("DEBUG [DoubleTapTest]"));
        }

        [Fact]
        public void PinchLogsZoomPhasesAndDragZoomTestLogsZoomAndLocalDelta()
        {
            Add<ZoomTest>(scene, "Pinch", 100f, 100f);
            var both = Add<DragZoomTest>(scene, "Both", 400f, 100f);
            both.transform.localScale = new Vector3(2f, 2f, 1f);

            // The fingers spread from 40 to 80 to 100 pixels apart, then finger 1 lifts while
            // finger 0 stays down, and that lift ends the zoom.
            Touches(At(80f, 100f, 120f, 100f), At(60f, 100f, 140f, 100f), At(50f, 100f, 150f, 100f), At(50f, 100f, float.NaN, 0f), Lifted);
            Touches(At(400f, 100f), At(430f, 100f), Lifted);
            Touches(At(390f, 100f, 410f, 100f), At(370f, 100f, 430f, 100f), Lifted);

            Assert.Equal(new[]
            {
                "DEBUG [ZoomTest] OnZoom: Pinch frame: 2 state: Began",
                "DEBUG [ZoomTest] OnZoom: Pinch frame: 3 state: Updated",
                "DEBUG [ZoomTest] OnZoom: Pinch frame: 4 state: Ended"
            }, Logged("DEBUG [ZoomTest]"));
            var dragZoom = Logged("DEBUG [DragZoomTest]");
            // A 30-pixel drag on an object scaled by 2 is logged as a local delta of 15 (30 / 2).
            Assert.Equal("DEBUG [DragZoomTest] OnDrag: (15.0, 0.0)", dragZoom[0]);
            Assert.Contains("DEBUG [DragZoomTest] Zoom: Both", dragZoom);
        }

        [Fact]
        public void TouchInputControllerRaisesPanHorizontalFlickAndScaleAndGestureTriggerInvokesByType()
        {
            var controller = Add<TouchInputController>(scene, "Gallery", 100f, 100f);
            var pans = new List<PanEventArgs>();
            var flicks = new List<Vector2>();
            var scales = new List<float>();
            // Only the state and delta are stored, copied as they are when the handler runs.
            controller.PanEventHandler += (s, e) => pans.Add(new PanEventArgs { GestureState = e.GestureState, DeltaPosition = e.DeltaPosition });
            controller.FlickEventHandler += (s, e) => flicks.Add(e.Direction);
            controller.ScaleEventHandler += (s, e) => scales.Add(e.ScaleFactor);
            var trigger = controller.gameObject.AddComponent<GestureTrigger>();
            var invoked = new List<string>();
            trigger.delegates = new List<GestureTrigger.Entry>
            {
                new GestureTrigger.Entry { eventID = GestureTriggerType.Drag },
                new GestureTrigger.Entry { eventID = GestureTriggerType.Swipe },
                new GestureTrigger.Entry { eventID = GestureTriggerType.Zoom }
            };
            trigger.delegates[0].callback.AddListener(e => invoked.Add("Drag " + e.GetType().Name));
            trigger.delegates[1].callback.AddListener(e => invoked.Add("Swipe " + e.GetType().Name));
            trigger.delegates[2].callback.AddListener(e => invoked.Add("Zoom " + e.GetType().Name));

            Touches(At(100f, 100f), At(150f, 100f), Lifted);
            Touches(At(100f, 80f), At(100f, 140f), Lifted);
            // The finger distance goes 40, 80, 100, so the scale factors relative to the previous
            // frame are 80 / 40 = 2 and 100 / 80 = 1.25, and the final 1 follows them when the
            // fingers lift.
            Touches(At(80f, 100f, 120f, 100f), At(60f, 100f, 140f, 100f), At(50f, 100f, 150f, 100f), Lifted);

            Assert.Equal("Began Ended", string.Join(" ", pans.Take(2).Select(p => p.GestureState)));
            Assert.Equal(new Vector2(50f, 0f), pans[0].DeltaPosition);
            // Only the horizontal swipe of 50 pixels is reported as a flick, so the vertical move
            // from 80 to 140 raises none.
            Assert.Equal(new[] { new Vector2(50f, 0f) }, flicks);
            Assert.Equal(new[] { 2f, 1.25f, 1f }, scales);
            // The first three calls are the horizontal pan's two drag events, then its swipe; the
            // last two asserts show each entry receives only the data of its own gesture type.
            Assert.Equal(new[] { "Drag DragEventData", "Drag DragEventData", "Swipe SwipeEventData" }, invoked.Take(3));
            Assert.Contains("Zoom ZoomEventData", invoked);
            Assert.DoesNotContain("Swipe ZoomEventData", invoked);
        }

        [Fact]
        public void GesturesStartOnlyPastTheirThresholds()
        {
            var controller = Add<TouchInputController>(scene, "Gallery", 100f, 100f);
            var events = new List<string>();
            controller.PanEventHandler += (s, e) => events.Add("pan");
            controller.FlickEventHandler += (s, e) => events.Add("flick");
            controller.ScaleEventHandler += (s, e) => events.Add("scale");

            // A 9-pixel step starts nothing, while the next step to 130 starts a pan.
            Touches(At(100f, 100f), At(109f, 100f), At(130f, 100f), Lifted);
            // The two fingers move apart symmetrically from 40 to 48 pixels, which raises neither
            // a scale nor a pan.
            Touches(At(80f, 100f, 120f, 100f), At(76f, 100f, 124f, 100f), Lifted);
            Touches(At(60f, 100f), At(120f, 100f));
            Host.Step(20);
            Touches(Lifted);

            // The four pans are Began and Ended for each one-finger drag; the small pinch and the
            // swipe held for 20 steps before lifting add nothing.
            Assert.Equal(new[] { "pan", "pan", "pan", "pan" }, events);
        }

        [Fact]
        public void OnlyTheHigherGesturePriorityRecognizesAndRaycasterSortOrderPicksThePointerTarget()
        {
            var low = Add<DragTest>(scene, "Low", 100f, 100f);
            // The rects span x 50 to 150 and 70 to 170, so a touch at 110 hits both objects and
            // only the one with the higher GesturePriority should recognize the drag.
            var high = Add<DragTest>(scene, "High", 120f, 100f);
            high.gameObject.AddComponent<GesturePriority>().SortOrderPriority = 1;
            var ui = new GameObject("UI").AddComponent<SortedGraphicRaycaster>();
            Set(ui, "sortOrder", 2);
            Add<Graphic>(ui.transform, "Panel", 300f, 100f).gameObject.AddComponent<ClickTest>();
            var sorted = new GameObject("World").AddComponent<SortedPhysicsRaycaster>();
            Set(sorted, "sortOrder", 3);
            Add<ClickTest>(sorted.transform, "Front", 300f, 100f);

            Touches(At(110f, 100f), At(140f, 100f), Lifted);
            Tap(300f, 100f);
            // At sortOrder 3 the world raycaster's Front beats the UI Panel at 2; once it drops to
            // 1, the Panel wins, so the higher sortOrder picks the pointer target.
            Set(sorted, "sortOrder", 1);
            Tap(300f, 100f);

            // Substring(17, 12) skips the 17-character "DEBUG [DragTest] " and takes "OnDrag:
            // High".
            Assert.Equal(new[] { "OnDrag: High", "OnDrag: High" }, Logged("DEBUG [DragTest]").Select(l => l.Substring(17, 12)));
            // Splitting "DEBUG [ClickTest] OnTap: Front frame: n" on spaces puts the object name
            // at index 3.
            Assert.Equal(new[] { "Front", "Panel" }, Logged("DEBUG [ClickTest]").Select(l => l.Split(' ')[3]));
        }

        [Fact]
        public void NativeInputControllerFollowsTouchAndMouseWithYFlipped()
        {
            var provider = UnityProvider.Create(new GameObject("Host").AddComponent<HostBehaviour>());
            var native = new NativeInputController(provider);
            var seen = new List<string>();
            System.Action look = () => seen.Add(native.CurrentTouch == null ? "none" : native.CurrentTouch.State + " " + native.CurrentTouch.Position);

            Input.touchSupported = true;
            Input.SetTouch(0, new Vector2(10f, 20f)); Host.Step(); look();
            Input.SetTouch(0, new Vector2(15f, 20f)); Host.Step(); look();
            Input.EndTouch(0); Host.Step(); look();
            Host.Step(); look();
            Input.touchSupported = false;
            Input.SetMousePosition(new Vector2(30f, 40f));
            Input.SetMouseButton(0, true); Host.Step(); look();
            Host.Step(); look();
            Input.SetMouseButton(0, false); Host.Step(); look();
            Host.Step(); look();

            // The y values are 748 = 768 - 20 and 728 = 768 - 40, so positions are flipped against
            // a screen height of 768. A touch or button gives Began, Updated and Ended, and the
            // frame after Ended reports no current touch.
            Assert.Equal(new[]
            {
                "Began (10.0, 748.0)", "Updated (15.0, 748.0)", "Ended (15.0, 748.0)", "none",
                "Began (30.0, 728.0)", "Updated (30.0, 728.0)", "Ended (30.0, 728.0)", "none"
            }, seen);
            // 96 dots per inch divided by 2.54 centimetres per inch, compared to three decimal
            // places.
            Assert.Equal(96f / 2.54f, native.DotsPerCentimeter, 3);
        }

        /// <summary>
        /// Windows with touch disables mouse input, ARM WSA without touch disables mobile input,
        /// and each disabling writes one INFO line; Linux with touch keeps both sources and logs
        /// nothing.
        /// </summary>
        [Theory]
        [InlineData(RuntimePlatform.WindowsPlayer, true, "EnableMouseInput: False on platform: WindowsPlayer", false, true)]
        [InlineData(RuntimePlatform.WSAPlayerARM, false, "EnableMobileInput: False on platform: WSAPlayerARM", true, false)]
        [InlineData(RuntimePlatform.LinuxPlayer, true, null, true, true)]
        public void InputSystemBehaviourPicksTheInputSourceByPlatformAndTouchSupport(RuntimePlatform platform, bool touch, string message, bool mouse, bool mobile)
        {
            Host.SetPlatform(platform);
            Input.touchSupported = touch;
            var go = new GameObject("Input");
            go.SetActive(false);
            var behaviour = go.AddComponent<InputSystemBehaviour>();
            var mouseInput = go.AddComponent<MouseInput>();
            var mobileInput = go.AddComponent<MobileInput>();
            // The sources are wired while the object is inactive, so the behaviour already has
            // them when activation enables it.
            Set(behaviour, "mouseInput", mouseInput);
            Set(behaviour, "mobileInput", mobileInput);

            go.SetActive(true);

            Assert.Same(behaviour, InputSystemBehaviour.Instance);
            Assert.Equal(message == null ? new string[0] : new[] { "INFO [InputSystemBehaviour] " + message }, Logged("INFO [InputSystemBehaviour]"));
            Assert.Equal(mouse, mouseInput.enabled);
            Assert.Equal(mobile, mobileInput.enabled);
        }

        [Fact]
        public void UnityDragTestLogsEventSystemDragsOfTheMouse()
        {
            Add<UnityDragTest>(scene, "Box", 100f, 100f);

            Input.SetMousePosition(new Vector2(100f, 100f));
            Input.SetMouseButton(0, true);
            Host.Step();
            foreach (var x in new[] { 105f, 120f, 140f })
            {
                Input.SetMousePosition(new Vector2(x, 100f));
                Host.Step();
            }
            Input.SetMouseButton(0, false);
            Host.Step();

            // Three moves of 5, 15 and 20 pixels with the button held must give exactly two OnDrag
            // lines.
            Assert.Equal(new[] { "DEBUG [UnityDragTest] OnDrag: Box", "DEBUG [UnityDragTest] OnDrag: Box" }, Logged("DEBUG [UnityDragTest]"));
        }
    }
}
