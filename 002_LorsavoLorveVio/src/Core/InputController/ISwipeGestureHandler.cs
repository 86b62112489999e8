/*
 * Event system handler that receives SwipeEventData when a swipe is recognized on its object.
 */
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public interface ISwipeGestureHandler : IEventSystemHandler
	{
		void OnSwipe(SwipeEventData eventData);
	}
}
