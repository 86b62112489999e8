/*
 * Event system handler called with DragEventData for a drag gesture on its object.
 */
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public interface IDragGestureHandler : IEventSystemHandler
	{
		void OnDrag(DragEventData eventData);
	}
}
