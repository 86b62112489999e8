using UnityEngine;
using UnityEngine.Serialization;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// Represents a double tap behaviour
	/// </summary>
	public class MultiTapBehaviour : TapBehaviour
	{
		[SerializeField]
		private int multiTapCount = 2;

		[SerializeField]
		private float multiTapDuration = 0.5f;

		/// <summary>
		/// The (minimum) number of taps expected to identify this gesture behaviour.
		/// </summary>
		public override int NumberOfTaps
		{
			get { return multiTapCount; }
		}

		/// <summary>
		/// The maximum amount of duration between taps to recognize it as single gesture.
		/// </summary>
		/// If the count is greater than 2 then the gap in between the taps should be less than the tap duration to classify it as single multitap gesture.
		public override float TapDuration
		{
			get { return multiTapDuration; }
		}
	}
}
