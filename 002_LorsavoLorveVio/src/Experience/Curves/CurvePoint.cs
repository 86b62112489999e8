/*
 * Holds a Unity-serialized position, normal and tangent for one curve point. Sum and Scalar fit
 * the sum and scale function shapes that Curve takes, and combine position and normal component by
 * component.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Curves
{
	[Serializable]
	public class CurvePoint : ICurvePoint
	{
		[SerializeField]
		protected Vector3 position;
		[SerializeField]
		protected Vector3 normal;
		[SerializeField]
		protected Vector3 tangent;

		public CurvePoint()
		{
		}

		/// <summary>
		/// Tangent stays at its default here; GenericInterpolator assigns one after blending.
		/// </summary>
		public static CurvePoint Sum(CurvePoint a, CurvePoint b)
		{
			var cp = new CurvePoint();
			cp.Position = a.position + b.position;
			cp.Normal = a.normal + b.normal;
			return cp;
		}

		public static CurvePoint Scalar(float scalar, CurvePoint cp)
		{
			var ret = new CurvePoint();
			ret.Position = scalar * cp.position;
			ret.Normal = scalar * cp.normal;
			return ret;
		}

		public Vector3 Position { get { return this.position; } set { this.position = value; } }

		public Vector3 Normal { get { return this.normal; } set { this.normal = value; } }

		public Vector3 Tangent { get { return this.tangent; } set { this.tangent = value; } }
	}
}
