/*
 * Event system handler that receives ZoomEventData as a zoom begins, updates and ends on its
 * object.
 */
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public interface IZoomGestureHandler : IEventSystemHandler
	{
		void OnZoom(ZoomEventData eventData);
	}
}
