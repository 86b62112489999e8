using System.Collections.Generic;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Experience.Tracker;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Tracker
{
    public class GizmoTests
    {
        static T Handle<T>(GameObject root, string field, Vector3 axis) where T : Component
        {
            var handle = new GameObject(typeof(T).Name);
            handle.SetActive(false);
            handle.transform.SetParent(root.transform, false);
            TrackerFixture.SetField(handle.AddComponent<T>(), field, axis);
            handle.SetActive(true);
            return handle.GetComponent<T>();
        }

        static void Drag(GizmoBase gizmo, Vector2 from, Vector2 to)
        {
            var eventData = new PointerEventData(null) { position = to, delta = to - from };
            gizmo.OnBeginDrag(eventData);
            gizmo.OnDrag(eventData);
            gizmo.OnEndDrag(eventData);
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-2f, "expected " + expected + " but was " + actual);
        }

        // Job 52: drags on the axis, plane, rotate and scale handles move, turn and scale the target, with snapping (a drag back cancels).
        [Fact]
        public void GizmosTransformTargetFromDrags()
        {
            Host.Reset();
            Host.SetScreenSize(800, 600);
            var camera = new GameObject("camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            var target = new GameObject("target").transform;

            var gizmoObject = new GameObject("gizmo");
            gizmoObject.SetActive(false);
            var translate = new GameObject("translate");
            var rotate = new GameObject("rotate");
            var scale = new GameObject("scale");
            var axis = Handle<TranslateAxisGizmo>(translate, "translationAxis", Vector3.right);
            var plane = Handle<TranslatePlaneGizmo>(translate, "translationPlaneNormal", Vector3.forward);
            var rotateHandle = Handle<RotateGizmo>(rotate, "rotationAxis", Vector3.forward);
            var scaleHandle = Handle<ScaleGizmo>(scale, "scaleAxis", Vector3.right);
            var gizmo = gizmoObject.AddComponent<TransformGizmo>();
            TrackerFixture.SetField(gizmo, "translateGizmo", translate);
            TrackerFixture.SetField(gizmo, "rotateGizmo", rotate);
            TrackerFixture.SetField(gizmo, "scaleGizmo", scale);
            TrackerFixture.SetField(gizmo, "originTransform", target);
            gizmoObject.SetActive(true);

            var events = new List<string>();
            gizmo.TransformBeginEvent += (s, e) => events.Add("begin");
            gizmo.TransformEndEvent += (s, e) => events.Add("end");
            gizmo.TranslateEvent += (s, e) => events.Add("translate " + e.WorldPosition.x.ToString("0.00"));
            gizmo.RotateEvent += (s, e) => events.Add("rotate " + e.DeltaEulerAngles.z);
            gizmo.ScaleEvent += (s, e) => events.Add("scale " + e.WorldScale.x);

            Drag(axis, new Vector2(400, 300), new Vector2(480, 340));
            Near(new Vector3(1.54f, 0, 0), target.position);
            Assert.Equal(new[] { "begin", "translate 1.54", "end" }, events.ToArray());

            gizmo.SetSnapDistance(0.5f, 15f, 0.1f);
            target.position = Vector3.zero;
            Drag(plane, new Vector2(400, 300), new Vector2(440, 340));
            Near(new Vector3(0.5f, 0.5f, 0), target.position);
            target.position = Vector3.zero;
            Drag(axis, new Vector2(400, 300), new Vector2(416, 300));
            Drag(axis, new Vector2(416, 300), new Vector2(400, 300));
            Near(Vector3.zero, target.position);

            target.position = Vector3.zero;
            Drag(rotateHandle, new Vector2(480, 300), new Vector2(400, 380));
            Near(new Vector3(0, 0, 90), target.rotation.eulerAngles);

            gizmo.SetCoordinateSystem(CoordRef.World);
            Assert.True(gizmo.IsGlobalCoordinateSystem);
            Near(new Vector3(0, 0, 270), translate.transform.rotation.eulerAngles);

            Drag(scaleHandle, new Vector2(400, 300), new Vector2(400, 220));
            Near(new Vector3(2.5f, 2.5f, 2.5f), target.localScale);
            Assert.Equal("scale 2.5", events[events.Count - 2]);
            Host.Reset();
        }
    }
}
