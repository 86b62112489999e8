/*
 * Subscribed to the provider's update event, it tracks a single pointer each frame: the first
 * touch when touch is supported, otherwise the left mouse button. One NativeTouch object is reused
 * and exposed through CurrentTouch while a press is in progress, and CurrentTouch is null
 * otherwise. Its state goes Began, Updated, Ended, and its position has y flipped so that it
 * counts from the screen's top.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using TouchScript;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class NativeInputController
	{
		public NativeInputController(IUnityProvider unityprovider)
		{
			cachedTouch = new NativeTouch();
			unityprovider.UpdateEvent += PerformFrameUpdate;
		}

		public NativeTouch CurrentTouch
		{
			get { return currentTouch; }
		}

		public float DotsPerCentimeter
		{
			get { return TouchManager.Instance.DotsPerCentimeter; }
		}

		private void PerformFrameUpdate()
		{
			if (Input.touchSupported)
			{
				UpdateFromTouchInput();
			}
			else
			{
				UpdateFromMouseInput();
			}
		}

		private void UpdateFromMouseInput()
		{
			// The order of these checks matters: GetMouseButton is also true on the frame the
			// button goes down, so testing down first is what yields Began.
			if (Input.GetMouseButtonDown(0))
			{
				currentTouch = cachedTouch;
				currentTouch.State = GestureState.Began;
			}
			else if (Input.GetMouseButton(0))
			{
				currentTouch.State = GestureState.Updated;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				// The release frame reports Ended; on the next frame with no button activity the
				// touch drops to null.
				currentTouch.State = GestureState.Ended;
			}
			else
			{
				currentTouch = null;
			}

			if (currentTouch != null)
			{
				currentTouch.Position = GetTouchPosition(Input.mousePosition);
			}
		}

		private void UpdateFromTouchInput()
		{
			if (Input.touchCount == 0)
			{
				currentTouch = null;
				return;
			}

			// We always use the first touch for tap gesture.
			var firstTouch = Input.GetTouch(0);

			// Ended and Canceled phases both fall through to the last branch and report Ended.
			if (firstTouch.phase == TouchPhase.Began)
			{
				currentTouch = cachedTouch;
				currentTouch.State = GestureState.Began;
			}
			else if (firstTouch.phase == TouchPhase.Moved || firstTouch.phase == TouchPhase.Stationary)
			{
				currentTouch.State = GestureState.Updated;
			}
			else
			{
				currentTouch.State = GestureState.Ended;
			}

			if (currentTouch != null)
			{
				currentTouch.Position = GetTouchPosition(firstTouch.position);
			}
		}

		private Vector2 GetTouchPosition(Vector2 position)
		{
			// Flips y. With a screen height of 1080, an input y of 100 becomes 980.
			return new Vector2(position.x, Screen.height - position.y);
		}

		private NativeTouch cachedTouch;
		private NativeTouch currentTouch;
	}

	public class NativeTouch
	{
		public Vector2 Position { get; internal set; }

		public GestureState State { get; internal set; }
	}
}
