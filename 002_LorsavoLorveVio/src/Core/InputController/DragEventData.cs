/*
 * Event data handed to drag handlers: a gesture state that starts at Began, and the pointer event.
 * LocalDelta is derived from that pointer event, so PointerEvent must be set before it is read.
 */
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class DragEventData : BaseEventData
	{
		public DragEventData(EventSystem eventSystem) : base(eventSystem)
		{
			State = GestureState.Began;
		}

		public GestureState State { get; internal set; }

		public PointerEventData PointerEvent { get; internal set; }

		public Vector2 LocalDelta
		{
			get { return PointerEvent.GetLocalDelta(); }
		}
	}
}
