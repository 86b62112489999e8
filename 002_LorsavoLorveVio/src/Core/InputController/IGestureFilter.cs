using UnityEngine;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// Decides which of the gestures recognized in a frame may raise their events.
	/// </summary>
	public interface IGestureFilter
	{
		void Enable(IGestureRecognizer gesture, GameObject targetObject);

		void Disable(IGestureRecognizer gesture);

		void AddGesture(IGestureRecognizer gesture);

		bool IsRecognized(GestureRecognizer gesture);

		void Clear();
	}
}
