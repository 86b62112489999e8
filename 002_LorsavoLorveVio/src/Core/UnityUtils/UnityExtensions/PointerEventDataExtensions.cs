using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
	public static class PointerEventDataExtensions
	{
		/// <summary>
		/// The pointer's movement since the last frame in the local space of the object it pressed, or
		/// in screen pixels when it pressed none.
		/// </summary>
		public static Vector2 GetLocalDelta(this PointerEventData eventData)
		{
			var pressed = eventData.pointerPressRaycast.gameObject;
			if (pressed == null)
			{
				return eventData.delta;
			}

			return pressed.transform.worldToLocalMatrix.MultiplyVector(eventData.delta);
		}
	}
}
