/*
 * Zoom gesture data: state, zoom factor, an IsPan flag and the two pointers. The one-argument
 * constructor starts at Began with a factor of 1.0 and leaves both pointers null. The full
 * constructor sets everything except IsPan, which stays false until it is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class ZoomEventData : BaseEventData
	{
		public ZoomEventData(EventSystem eventSystem) : base(eventSystem)
		{
			State = GestureState.Began;
			ZoomFactor = 1.0f;
		}

		public ZoomEventData(EventSystem eventSystem, GestureState state, float zoomFactor, PointerEventData firstPoint, PointerEventData secondPoint) : base(eventSystem)
		{
			State = state;
			ZoomFactor = zoomFactor;
			FirstPoint = firstPoint;
			SecondPoint = secondPoint;
		}

		public GestureState State { get; internal set; }

		public bool IsPan { get; internal set; }

		public float ZoomFactor { get; internal set; }

		public PointerEventData FirstPoint { get; internal set; }

		public PointerEventData SecondPoint { get; internal set; }
	}
}
