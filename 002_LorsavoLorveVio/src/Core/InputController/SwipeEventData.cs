/*
 * Swipe event data with a duration and a distance, both zero at first. A swipe counts as
 * horizontal or vertical whenever that component of the distance is non-zero, so both can be true
 * at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class SwipeEventData : BaseEventData
	{
		public SwipeEventData(EventSystem eventSystem) : base(eventSystem)
		{
			Duration = 0.0f;
			Distance = Vector2.zero;
		}

		public float Duration { get; internal set; }

		public Vector2 Distance { get; internal set; }

		public bool IsHorizontalSwipe
		{
			get { return Distance.x != 0f; }
		}

		public bool IsVerticalSwipe
		{
			get { return Distance.y != 0f; }
		}
	}
}
