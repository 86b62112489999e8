using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// Recognizes a pointer released within MaxDuration of its press after moving at least MinDistance
	/// centimeters along its main axis, and sends the target one swipe event with the distance along that axis.
	/// </summary>
	public class SwipeGestureRecognizer : GestureRecognizer
	{
		/// <summary>
		/// The longest press, in seconds, that still counts as a swipe.
		/// </summary>
		public const float MaxDuration = 0.3f;

		/// <summary>
		/// The shortest distance, in centimeters, that counts as a swipe.
		/// </summary>
		public const float MinDistance = 1.0f;

		private static void ExecuteSwipe(ISwipeGestureHandler handler, BaseEventData eventData)
		{
			handler.OnSwipe(ExecuteEvents.ValidateEventData<SwipeEventData>(eventData));
		}

		public static GameObject TargetObjectFunc(GameObject gameObject)
		{
			return ExecuteEvents.GetEventHandler<ISwipeGestureHandler>(gameObject);
		}

		public override void Initialize()
		{
			base.Initialize();
			if (swipeEventData == null)
			{
				swipeEventData = new SwipeEventData(EventSystem);
			}
		}

		public override void Recognize()
		{
			base.Recognize();
			GestureEventData swipeData = FirstGestureEvent;
			if (swipeData == null)
			{
				return;
			}

			if (swipeData.EventState == GestureState.Began)
			{
				pressTime = Time.time;
				pressPosition = swipeData.PointerEvent.position;
			}
			else if (swipeData.EventState == GestureState.Ended)
			{
				var duration = Time.time - pressTime;
				var distance = swipeData.PointerEvent.position - pressPosition;
				distance = Mathf.Abs(distance.x) >= Mathf.Abs(distance.y) ? new Vector2(distance.x, 0f) : new Vector2(0f, distance.y);
				if (duration <= MaxDuration && distance.magnitude >= MinDistance * DotsPerCentimeter)
				{
					IsRecognized = true;
					swipeEventData.Duration = duration;
					swipeEventData.Distance = distance;
				}
			}
		}

		public override void RaiseEvent()
		{
			base.RaiseEvent();
			if (IsRecognized)
			{
				ExecuteEvents.Execute(TargetObject, swipeEventData, SwipeHandler);
			}
		}

		private static readonly ExecuteEvents.EventFunction<ISwipeGestureHandler> SwipeHandler = ExecuteSwipe;

		private float pressTime;

		private Vector2 pressPosition;

		private SwipeEventData swipeEventData;
	}
}
