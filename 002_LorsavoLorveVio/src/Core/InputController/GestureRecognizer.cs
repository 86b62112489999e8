using System.Collections.Generic;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class GestureRecognizer : IGestureRecognizer
	{
		protected class GestureEventData
		{
			public GestureState EventState { get; set; }

			public PointerEventData PointerEvent { get; set; }
		}

		/// <summary>
		/// Get the Game-Object which is the target for the kept gesture.
		/// </summary>
		public GameObject TargetObject { get; set; }

		/// <summary>
		/// Get the EventSystem responsible for handling input. It is inferred from the target game-object.
		/// </summary>
		public EventSystem EventSystem { get; set; }

		/// <summary>
		/// Check if the gesture has been recognized or if the gesture is still possible.
		/// </summary>
		public bool IsRecognized { get; protected set; }

		/// <summary>
		/// Check if the gesture event is currently active or has it been recognized and ended.
		/// </summary>
		public bool IsGestureActive { get; protected set; }

		/// <summary>
		/// Check whether the gesture has ended or not.
		/// </summary>
		public virtual bool IsFinished
		{
			get { return GestureEventMap.Count == 0; }
		}

		protected Dictionary<int, GestureEventData> GestureEventMap { get; set; }

		protected GestureEventData FirstGestureEvent
		{
			get
			{
				if (GestureEventMap.Count == 0)
				{
					return null;
				}

				var dictEnumerator = GestureEventMap.Values.GetEnumerator();
				dictEnumerator.MoveNext();
				return dictEnumerator.Current;
			}
		}

		protected float DotsPerCentimeter
		{
			get { return ScreenUtils.DotsPerCentimeter; }
		}

		public GestureRecognizer()
		{
			eventsToRemove = new List<int>();
			GestureEventMap = new Dictionary<int, GestureEventData>();
		}

		/// <summary>
		/// Adds the gesture event information related to the event-data.
		/// </summary>
		/// <param name="pointerEvent">PointerEventData wrapping the touch information on the target object.</param>
		public void AddEventData(PointerEventData pointerEvent)
		{
			var gestureEventData = new GestureEventData();
			gestureEventData.PointerEvent = pointerEvent;
			gestureEventData.EventState = GestureState.Began;
			GestureEventMap.Add(pointerEvent.pointerId, gestureEventData);
		}

		/// <summary>
		/// Flags the gesture information as being ended.
		/// </summary>
		/// If the pointer is not present in the active gesture list then we ignored here.
		/// <param name="pointerEvent">PointerEventData wrapping the touch information on the target object.</param>
		public void ReleaseEventData(PointerEventData pointerEvent)
		{
			GestureEventData gestureEventData;
			GestureEventMap.TryGetValue(pointerEvent.pointerId, out gestureEventData);
			if (gestureEventData != null)
			{
				gestureEventData.EventState = GestureState.Ended;
			}
		}

		/// <summary>
		/// Identifies how the recognizer can be initialized.
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Identifies how the current event is recognized.
		/// </summary>
		public virtual void Recognize()
		{
			IsRecognized = false;
		}

		/// <summary>
		/// Raise Event for this specific gesture recognizer.
		/// </summary>
		public virtual void RaiseEvent()
		{
		}

		/// <summary>
		/// Discard the Gesture event managed by the recognizer.
		/// </summary>
		public virtual void Discard()
		{
		}

		public virtual void PostStateUpdate()
		{
			eventsToRemove.Clear();
			foreach (var gestureEvent in GestureEventMap)
			{
				switch (gestureEvent.Value.EventState)
				{
					case GestureState.Began:
						gestureEvent.Value.EventState = GestureState.Updated;
						break;

					case GestureState.Ended:
						eventsToRemove.Add(gestureEvent.Key);
						break;
				}
			}

			foreach (var key in eventsToRemove)
			{
				GestureEventMap.Remove(key);
			}
		}

		private readonly List<int> eventsToRemove;
	}
}
