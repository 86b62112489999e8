/*
 * Component that routes drag, swipe and zoom gesture callbacks to UnityEvents configured in the
 * inspector, much like Unity's EventTrigger. Each handler method tags its event data with a
 * GestureTriggerType, and Execute invokes, in list order, every entry whose ID matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	///  Event trigger represents a class that determines when and which events get invoked on an UI(or in our case object), similar to UnityUI EventTrigger.
	/// </summary>
	[AddComponentMenu("Event/Gesture Trigger")]
	public class GestureTrigger : MonoBehaviour, IDragGestureHandler, ISwipeGestureHandler, IZoomGestureHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			/// <summary>
			/// A newly created entry listens for Swipe unless changed.
			/// </summary>
			public GestureTriggerType eventID = GestureTriggerType.Swipe;

			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> delegates;

		public virtual void OnDrag(DragEventData eventData)
		{
			Execute(GestureTriggerType.Drag, eventData);
		}

		public virtual void OnSwipe(SwipeEventData eventData)
		{
			Execute(GestureTriggerType.Swipe, eventData);
		}

		public virtual void OnZoom(ZoomEventData eventData)
		{
			Execute(GestureTriggerType.Zoom, eventData);
		}

		protected GestureTrigger()
		{
		}

		private void Execute(GestureTriggerType id, BaseEventData eventData)
		{
			// A null list does nothing. Several entries may share an ID and all of them fire,
			// while entries whose callback is null are skipped.
			if (delegates != null)
			{
				for (int i = 0, imax = delegates.Count; i < imax; i++)
				{
					var currentEntry = delegates[i];
					if (currentEntry.eventID == id && currentEntry.callback != null)
					{
						currentEntry.callback.Invoke(eventData);
					}
				}
			}
		}
	}
}
