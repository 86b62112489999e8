/*
 * Serializable anchor for Curve. Current bounds segments, while Previous and Next are extra points
 * that AddPoint places before and after it; null or empty arrays are skipped.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Curves
{
	[Serializable]
	public class GenericControlPoint<T> : IControlPoint<T> where T : ICurvePoint
	{
		[SerializeField]
		private T current;
		[SerializeField]
		private T[] previous;
		[SerializeField]
		private T[] next;

		public GenericControlPoint()
		{
		}

		public T Current
		{
			get
			{
				return current;
			}

			set
			{
				current = value;
			}
		}

		public T[] Next
		{
			get
			{
				return next;
			}

			set
			{
				next = value;
			}
		}

		public T[] Previous
		{
			get
			{
				return previous;
			}

			set
			{
				previous = value;
			}
		}

	}
}
