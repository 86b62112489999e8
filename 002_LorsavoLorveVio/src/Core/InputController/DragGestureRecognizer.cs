using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class DragGestureRecognizer : GestureRecognizer
	{
		/// <summary>
		/// Execute IDragGestureHandler interface function.
		/// </summary>
		/// <param name="handler">Objects implementing the IDragGestureHandler interface.</param>
		/// <param name="eventData">Information about gesture performed.</param>
		private static void ExecuteDrag(IDragGestureHandler handler, BaseEventData eventData)
		{
			handler.OnDrag(ExecuteEvents.ValidateEventData<DragEventData>(eventData));
		}

		public static GameObject TargetObjectFunc(GameObject gameObject)
		{
			return ExecuteEvents.GetEventHandler<IDragGestureHandler>(gameObject);
		}

		public override void Initialize()
		{
			base.Initialize();
			IsGestureActive = false;
			if (dragEventData == null)
			{
				dragEventData = new DragEventData(EventSystem);
			}
		}

		public override void Recognize()
		{
			base.Recognize();
			GestureEventData dragData = FirstGestureEvent;
			if (dragData == null || dragData.EventState == GestureState.Ended)
			{
				if (IsGestureActive)
				{
					UpdateDragEvent(GestureState.Ended, dragData);
					IsGestureActive = false;
				}
				return;
			}

			if (!IsGestureActive)
			{
				if (dragData.EventState == GestureState.Began)
				{
					pressPosition = dragData.PointerEvent.pressPosition;
				}

				IsGestureActive = ShouldStartDrag(dragData, this.pressPosition);
				if (IsGestureActive)
				{
					UpdateDragEvent(GestureState.Began, dragData);
				}
			}
			else
			{
				if (dragData.PointerEvent.IsPointerMoving())
				{
					UpdateDragEvent(GestureState.Updated, dragData);
				}
			}
		}

		public override void RaiseEvent()
		{
			base.RaiseEvent();
			if (IsRecognized)
			{
				isEventActive = dragEventData.State != GestureState.Ended;
				OnDragEvent(dragEventData);
			}
		}

		public override void Discard()
		{
			base.Discard();
			GestureEventData dragData = FirstGestureEvent;
			if (isEventActive)
			{
				UpdateDragEvent(GestureState.Ended, dragData);
				RaiseEvent();
			}

			IsGestureActive = false;
			if (dragData != null)
			{
				pressPosition = dragData.PointerEvent.position;
			}
		}

		public override void PostStateUpdate()
		{
			base.PostStateUpdate();
			if (IsFinished)
			{
				Reset();
			}
		}

		/// <summary>
		/// Reset the Drag event data to it's initial state.
		/// </summary>
		private void Reset()
		{
			dragEventData.PointerEvent = null;
		}

		/// <summary>
		/// Determine whether the drag threshold has been reached from the press position or not.
		/// </summary>
		/// <param name="dragData">A cached EventData of type PointerEventData.</param>
		/// <param name="pressPosition">The initial position of the gesture.</param>
		/// <returns>true if drag should start, false if drag is not recognized yet.</returns>
		private bool ShouldStartDrag(GestureEventData dragData, Vector2 pressPosition)
		{
			if (!dragData.PointerEvent.useDragThreshold)
			{
				return true;
			}

			return (pressPosition - dragData.PointerEvent.position).sqrMagnitude >= DragThreshold * DragThreshold;
		}

		/// <summary>
		/// Update the current Drag event with the latest gesture information.
		/// </summary>
		/// <param name="state">Represents the state of the gesture.</param>
		/// <param name="eventData">Represents all information about the gesture.</param>
		private void UpdateDragEvent(GestureState state, GestureEventData eventData)
		{
			IsRecognized = true;
			dragEventData.State = state;
			dragEventData.PointerEvent = eventData.PointerEvent;
		}

		private void OnDragEvent(DragEventData eventData)
		{
			ExecuteEvents.Execute(TargetObject, eventData, DragHandler);
		}

		private static readonly ExecuteEvents.EventFunction<IDragGestureHandler> DragHandler = ExecuteDrag;

		private float DragThreshold
		{
			get { return EventSystem.pixelDragThreshold; }
		}

		private bool isEventActive;

		private Vector2 pressPosition;

		private DragEventData dragEventData;
	}
}
