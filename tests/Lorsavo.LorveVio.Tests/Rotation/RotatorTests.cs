/*
 * Drives ObjectRotator, ArcBallRotator and ScreenRelativeObjectRotator with touch drags. Each
 * touch point is fed as one host frame of 0.02 seconds, so the drags reach the model through the
 * EventSystem, the gesture module and the physics raycaster, as they would in a scene. Model
 * builds its rect inactive, so serialized fields can be set before the rotator wakes. Drag and
 * Line build the finger paths, and the assertions read the angles after the lift and after further
 * frames.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Experience.ObjectRotation;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Rotation
{
    /// <summary>
    /// Rotators fed by drags through the scene's EventSystem and gesture input module, as a running scene feeds them.
    /// </summary>
    public class RotatorTests : EngineTest
    {
        /// <summary>
        /// Parent of every model; it carries the PhysicsRaycaster through which drags find the
        /// model.
        /// </summary>
        readonly Transform scene;

        public RotatorTests()
        {
            // Every Host.Step below advances 0.02 seconds, which the damping and spin-on tests
            // rely on.
            Host.FrameStep = 0.02f;
            var eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<GestureInputModule>();
            eventSystem.AddComponent<SortedGestureFilter>();
            scene = new GameObject("Scene").AddComponent<PhysicsRaycaster>().transform;
        }

        // A model whose 200x200 pixel rect is centred on (500, 400), its components added while inactive.
        GameObject Model()
        {
            var go = new GameObject("Model");
            go.SetActive(false);
            var rect = go.AddComponent<RectTransform>();
            rect.SetParent(scene);
            rect.position = new Vector3(500f, 400f, 0f);
            rect.sizeDelta = new Vector2(200f, 200f);
            return go;
        }

        // One finger pressed at the first point, moved through the others one frame each, then lifted.
        static void Drag(params Vector2[] points)
        {
            foreach (var p in points)
            {
                // Each point is held for one frame, and the touch ends one frame after the last
                // point, so a drag of n points takes n + 1 frames.
                Input.SetTouch(0, p);
                Host.Step();
            }
            Input.EndTouch(0);
            Host.Step();
        }

        /// <summary>
        /// count points starting at from, spaced by step; for example 7 points at (10, 0) cover 60
        /// pixels in 6 moves.
        /// </summary>
        static Vector2[] Line(Vector2 from, Vector2 step, int count)
        {
            var points = new Vector2[count];
            for (int i = 0; i < count; i++) points[i] = from + i * step;
            return points;
        }

        [Fact]
        public void ObjectRotatorTurnsAroundTheDraggedAxisWithinItsRange()
        {
            var go = Model();
            var rotator = go.AddComponent<ObjectRotator>();
            // The vertical axis is given as right × 2, and its range clamps the tilt to ±60
            // degrees; the sensitivity halves each pixel into degrees.
            Host.SetSerializedFields(rotator,
                "horizontalRotation", new ObjectRotator.RotationAxis(Space.World, Vector3.up, false, new Vector2(-360, 360)),
                "verticalRotation", new ObjectRotator.RotationAxis(Space.Self, Vector3.right * 2, true, new Vector2(-60, 60)),
                "inputSensitivity", 0.5f);
            go.SetActive(true);
            var log = new List<string>();
            rotator.RotationStartEvent += (s, e) => log.Add("start");
            rotator.RotationEndEvent += (s, e) => log.Add("end");

            // Six 10-pixel moves give a yaw of 335, that is −25 degrees, which equals 50 pixels ×
            // 0.5. The start and end events each fire once per drag.
            Drag(Line(new Vector2(500, 400), new Vector2(10, 0), 7));
            Assert.Equal(new[] { "start", "end" }, log);
            Assert.Equal(335f, go.transform.eulerAngles.y, 2);
            Assert.Equal(0f, go.transform.eulerAngles.x, 2);

            // Fourteen 20-pixel moves would tilt the model well past 60 degrees, so the range
            // clamps it at exactly 60.
            Drag(Line(new Vector2(500, 400), new Vector2(0, 20), 15));
            var up = go.transform.rotation * Vector3.up;
            Assert.Equal(60f, Vector3.Angle(Vector3.up, up), 1);
            // Three 20-pixel moves back take the tilt down by 20 degrees to 40, the same count as
            // the horizontal drag: all moves but the first, times 0.5.
            Drag(Line(new Vector2(500, 400), new Vector2(0, -20), 4));
            Assert.Equal(40f, Vector3.Angle(Vector3.up, go.transform.rotation * Vector3.up), 1);
            // The axis reads back normalized, not with the length of 2 it was given.
            Assert.Equal(Vector3.right, rotator.VerticalRotationAxis);
        }

        [Fact]
        public void ObjectRotatorWithSmoothDampingEasesIntoTheRotation()
        {
            var go = Model();
            var rotator = go.AddComponent<ObjectRotator>();
            Host.SetSerializedFields(rotator,
                "horizontalRotation", new ObjectRotator.RotationAxis(Space.World, Vector3.up, false, Vector2.zero),
                "verticalRotation", new ObjectRotator.RotationAxis(Space.Self, Vector3.right, true, new Vector2(-60, 60)),
                "inputSensitivity", 1f, "isSmoothDamping", true, "smoothDamping", 10f);
            go.SetActive(true);
            // Forty pixels of drag after the first move give 40 degrees at sensitivity 1. Right
            // after the lift, the damped rotation is still partway there.
            Drag(new Vector2(500, 400), new Vector2(510, 400), new Vector2(550, 400));
            float early = Quaternion.Angle(Quaternion.identity, go.transform.rotation);
            Assert.InRange(early, 1f, 39f);
            // Given 100 more frames, the damping settles on the full 40 degrees.
            Host.Step(100);
            Assert.Equal(40f, Quaternion.Angle(Quaternion.identity, go.transform.rotation), 1);
        }

        [Fact]
        public void ArcBallRotatorFollowsTheDragThenSpinsOnAndSettles()
        {
            var go = Model();
            var arcBall = go.AddComponent<ArcBallRotator>();
            // The axis constraint keeps the arc-ball turning about world up, and smooth damping
            // lets it spin on after the lift.
            Host.SetSerializedFields(arcBall, "hasAxisConstraint", true, "axisConstraint", Vector3.up, "isSmoothDamping", true);
            go.SetActive(true);
            int started = 0, ended = 0;
            arcBall.RotationStartEvent += (s, e) => started++;
            arcBall.RotationEndEvent += (s, e) => ended++;

            Drag(Line(new Vector2(500, 400), new Vector2(8, 0), 5));
            Assert.Equal(1, started);
            Assert.Equal(1, ended);
            var afterDrag = go.transform.rotation;
            Assert.True(Quaternion.Angle(Quaternion.identity, afterDrag) > 1f);
            // The axis may point either way along up, so the test checks the absolute dot product.
            Assert.Equal(1f, Mathf.Abs(Vector3.Dot(arcBall.RotationAxis, Vector3.up)), 3);
            Assert.True(arcBall.RotationAngle > 0f);
            // Because of the constraint, the model's up vector stays put while it turns.
            Assert.Equal(0f, (go.transform.rotation * Vector3.up - Vector3.up).magnitude, 3);

            Host.Step(10);
            // Ten frames after the lift the model is still turning, which is the spin-on.
            Assert.True(Quaternion.Angle(afterDrag, go.transform.rotation) > 0.5f);
            Host.Step(300);
            var settled = go.transform.rotation;
            Host.Step(10);
            // After 300 frames the spin has died out, and ten more frames change nothing.
            Assert.Equal(0f, Quaternion.Angle(settled, go.transform.rotation), 3);
        }

        [Fact]
        public void ArcBallRotatorSpinsOnAfterAFastSwipeOnlyUpToItsRange()
        {
            var go = Model();
            var arcBall = go.AddComponent<ArcBallRotator>();
            // The upper range bound of 2.5 degrees lies between the drag's own turn and the turn
            // it would reach with the swipe's spin.
            Host.SetSerializedFields(arcBall, "hasAxisConstraint", true, "axisConstraint", Vector3.up, "hasRangeConstraint", true, "rangeConstraint", new Vector2(-360f, 2.5f));
            go.SetActive(true);
            // the drag turns the model about 1.8 degrees, its swipe as much again
            Drag(Line(new Vector2(500, 400), new Vector2(8, 0), 5));
            Host.Step(5);
            // The spin-on stops exactly at the range bound.
            Assert.Equal(2.5f, Quaternion.Angle(Quaternion.identity, go.transform.rotation), 2);
        }

        [Fact]
        public void ScreenRelativeRotatorTurnsWithDragAndGuiDriversAndKeepsItsLimits()
        {
            // The screen-relative rotator works from the camera tagged MainCamera, so the test
            // needs one.
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            var go = Model();
            var rotator = go.AddComponent<ScreenRelativeObjectRotator>();
            Host.SetSerializedFields(rotator, "modelToRotate", go.transform, "usePhysics", true);
            go.AddComponent<ScreenRelativeObjectRotatorOnDrag>();
            var gui = go.AddComponent<ScreenRelativeObjectRotatorUnityGUI>();
            go.SetActive(true);

            // Three moves of 102.4 pixels turn the model about its up axis by more than 15 degrees
            // without tilting it.
            Drag(Line(new Vector2(500, 400), new Vector2(102.4f, 0), 4));
            float yaw = Vector3.Angle(Vector3.forward, go.transform.forward);
            Assert.True(yaw > 15f);
            Assert.Equal(0f, Vector3.Angle(Vector3.up, go.transform.up), 1);
            Host.Step(5);
            // With physics on, the model keeps turning after the lift.
            Assert.True(Vector3.Angle(Vector3.forward, go.transform.forward) > yaw);

            // The rotation is reset so the GUI drag below starts from identity.
            rotator.RotationCurrentLocal = Quaternion.identity;
            go.SendMessage("OnMouseDown");
            Event.current = new Event { type = EventType.MouseDrag, delta = new Vector2(0, 400) };
            // A 400-pixel vertical MouseDrag sent through OnGUI between mouse down and up tilts
            // the model.
            go.SendMessage("OnGUI");
            Event.current = null;
            go.SendMessage("OnMouseUp");
            // Straight after the drag the tilt can exceed 30 degrees; within three frames it is
            // pulled back to the 30-degree limit.
            Assert.True(Vector3.Angle(Vector3.up, go.transform.up) > 30f);
            Host.Step(3);
            Assert.Equal(30f, Vector3.Angle(Vector3.up, go.transform.up), 0);

            // SetEnabled(false) turns off the GUI driver component itself.
            gui.SetEnabled(false);
            Assert.False(gui.enabled);
        }
    }
}
