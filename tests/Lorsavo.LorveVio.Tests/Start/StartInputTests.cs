/*
 * Feeds a simulated touch drag through the started scene's input handling and checks both the
 * event-system drag on a world object and the native touch controller's state.
 */
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.IoC;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Start
{
    public class StartInputTests : StartTest
    {
        [Fact]
        public void TheStartSceneSendsGesturesAndServesTheNativeTouch()
        {
            Start("apps/two-scenes.xml");
            var world = new GameObject("World", typeof(PhysicsRaycaster));
            var box = new GameObject("Box", typeof(RectTransform), typeof(DragTest));
            box.transform.SetParent(world.transform);
            box.transform.position = new Vector3(100f, 100f, 0f);
            ((RectTransform)box.transform).sizeDelta = new Vector2(100f, 100f);
            var native = IoCContainer.Instance.Resolve<NativeInputController>();

            Input.touchSupported = true;
            // The touch starts on the box's position and moves 40 pixels on the next frame, which
            // begins the drag and leaves the native touch in its Updated state.
            Input.SetTouch(0, new Vector2(100f, 100f));
            Host.Step();
            Input.SetTouch(0, new Vector2(140f, 100f));
            Host.Step();

            Assert.Equal(1, Count("OnDrag: Box frame: 62 state: Began"));
            Assert.Equal(GestureState.Updated, native.CurrentTouch.State);
        }
    }
}
