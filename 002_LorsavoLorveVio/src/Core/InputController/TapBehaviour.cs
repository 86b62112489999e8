using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// Calls OnTap when the object has been tapped NumberOfTaps times. A tap is a click released within
	/// TapDuration of its press, and each further tap must be pressed within TapDuration of the last one.
	/// </summary>
	public class TapBehaviour : MonoBehaviourWithLogger, IPointerDownHandler, IPointerClickHandler
	{
		/// <summary>
		/// The number of taps expected to identify this gesture behaviour.
		/// </summary>
		public virtual int NumberOfTaps
		{
			get { return 1; }
		}

		/// <summary>
		/// The maximum duration of a tap and of the gap between taps, as set on the InputSystemBehaviour.
		/// </summary>
		public virtual float TapDuration
		{
			get { return InputSystemBehaviour.Instance != null ? InputSystemBehaviour.Instance.TapDuration : DefaultTapDuration; }
		}

		public virtual void OnTap(PointerEventData eventData)
		{
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (Time.time - lastTapTime > TapDuration)
			{
				tapCount = 0;
			}

			pressTime = Time.time;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (Time.time - pressTime > TapDuration)
			{
				tapCount = 0;
				return;
			}

			lastTapTime = Time.time;
			tapCount++;
			if (tapCount >= NumberOfTaps)
			{
				tapCount = 0;
				OnTap(eventData);
			}
		}

		private const float DefaultTapDuration = 0.5f;

		private int tapCount;

		private float pressTime;

		private float lastTapTime;
	}
}
