/*
 * Contract that GestureInputModule drives each frame: pointers added on press and released on
 * release, then Recognize, then RaiseEvent or Discard when recognized, then PostStateUpdate.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public interface IGestureRecognizer
	{
		GameObject TargetObject { get; set; }

		EventSystem EventSystem { get; set; }

		bool IsRecognized { get; }

		bool IsGestureActive { get; }

		bool IsFinished { get; }

		void AddEventData(PointerEventData pointerEvent);

		void ReleaseEventData(PointerEventData pointerEvent);

		void Initialize();

		void Recognize();

		void RaiseEvent();

		void Discard();

		void PostStateUpdate();
	}
}
