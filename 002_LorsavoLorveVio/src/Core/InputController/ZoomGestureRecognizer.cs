/*
 * Each frame the first two pointers in the recognizer's map are compared with the previous frame's
 * distance and midpoint, and one reused ZoomEventData is filled for RaiseEvent to send to the
 * target. UpdateZoomEvent is the only place that sets IsRecognized here. IsPan marks frames where
 * the midpoint moved more than the distance changed. Discard closes a sequence that handlers
 * already saw begin by sending them an Ended event.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// Recognizes two pointers moving apart or together on the target and sends it zoom events: Began once
	/// their distance changed by the drag threshold, Updated with the factor of each further change, Ended
	/// when one of them is released.
	/// </summary>
	public class ZoomGestureRecognizer : GestureRecognizer
	{
		private static void ExecuteZoom(IZoomGestureHandler handler, BaseEventData eventData)
		{
			handler.OnZoom(ExecuteEvents.ValidateEventData<ZoomEventData>(eventData));
		}

		public static GameObject TargetObjectFunc(GameObject gameObject)
		{
			return ExecuteEvents.GetEventHandler<IZoomGestureHandler>(gameObject);
		}

		public override void Initialize()
		{
			base.Initialize();
			IsGestureActive = false;
			if (zoomEventData == null)
			{
				zoomEventData = new ZoomEventData(EventSystem);
			}
		}

		public override void Recognize()
		{
			base.Recognize();
			// Take(2) uses only the first two entries of the map, so a third finger is ignored.
			var points = GestureEventMap.Values.Take(2).ToArray();
			if (points.Length < 2 || points[0].EventState == GestureState.Ended || points[1].EventState == GestureState.Ended)
			{
				if (IsGestureActive)
				{
					// Ended carries the neutral factor 1.
					UpdateZoomEvent(GestureState.Ended, 1.0f, points);
					IsGestureActive = false;
				}
				return;
			}

			var distance = Vector2.Distance(points[0].PointerEvent.position, points[1].PointerEvent.position);
			var center = (points[0].PointerEvent.position + points[1].PointerEvent.position) * 0.5f;
			if (!IsGestureActive)
			{
				if (points[0].EventState == GestureState.Began || points[1].EventState == GestureState.Began)
				{
					// A newly pressed pointer resets the reference, so the threshold is measured
					// from where the pinch started.
					lastDistance = distance;
					lastCenter = center;
				}

				// Example: with pixelDragThreshold 10 and a start distance of 200, nothing is sent
				// until the distance reaches 190 or 210; at 212, Began carries 212/200 = 1.06.
				if (Mathf.Abs(distance - lastDistance) < ZoomThreshold)
				{
					return;
				}

				IsGestureActive = true;
				UpdateZoomEvent(GestureState.Began, distance / lastDistance, points);
			}
			else if (distance != lastDistance || center != lastCenter)
			{
				UpdateZoomEvent(GestureState.Updated, distance / lastDistance, points);
			}
			else
			{
				return;
			}

			// This is compared before lastDistance and lastCenter are updated, so both movements
			// are this frame's deltas.
			zoomEventData.IsPan = (center - lastCenter).magnitude > Mathf.Abs(distance - lastDistance);
			lastDistance = distance;
			lastCenter = center;
		}

		public override void RaiseEvent()
		{
			base.RaiseEvent();
			if (IsRecognized)
			{
				// Records whether handlers have an open Began/Updated sequence, so Discard knows
				// to close it.
				isEventActive = zoomEventData.State != GestureState.Ended;
				ExecuteEvents.Execute(TargetObject, zoomEventData, ZoomHandler);
			}
		}

		public override void Discard()
		{
			base.Discard();
			if (isEventActive)
			{
				// Sends Ended to the target even though the filter turned this gesture down, so a
				// sequence handlers saw begin is still ended.
				UpdateZoomEvent(GestureState.Ended, 1.0f, GestureEventMap.Values.Take(2).ToArray());
				RaiseEvent();
			}

			IsGestureActive = false;
		}

		private void UpdateZoomEvent(GestureState state, float zoomFactor, GestureEventData[] points)
		{
			IsRecognized = true;
			zoomEventData.State = state;
			zoomEventData.ZoomFactor = zoomFactor;
			// Fewer than two points can reach here when Ended follows a released pointer, so a
			// missing point is set to null.
			zoomEventData.FirstPoint = points.Length > 0 ? points[0].PointerEvent : null;
			zoomEventData.SecondPoint = points.Length > 1 ? points[1].PointerEvent : null;
		}

		private static readonly ExecuteEvents.EventFunction<IZoomGestureHandler> ZoomHandler = ExecuteZoom;

		private float ZoomThreshold
		{
			// The event system's pixel drag threshold doubles as the minimum change in distance
			// that starts a zoom.
			get { return EventSystem.pixelDragThreshold; }
		}

		private bool isEventActive;

		private float lastDistance;

		private Vector2 lastCenter;

		private ZoomEventData zoomEventData;
	}
}
