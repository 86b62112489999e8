/*
 * Evaluates and measures segments through CurveUtil, using caller-supplied functions to add and
 * scale points so that any ICurvePoint type can be blended.
 */
namespace Lorsavo.LorveVio.Experience.Curves
{
	using System;
	using UnityEngine;

	public class GenericInterpolator<T> : IInterpolator<T> where T : ICurvePoint
	{
		private System.Func<T, T, T> sumFunction;
		private System.Func<float, T, T> scalarFunction;

		// Uses the given summation and multiplication functions 
		public GenericInterpolator(Func<T, T, T> sum, Func<float, T, T> scalar)
		{
			this.sumFunction = sum;
			this.scalarFunction = scalar;
		}

		public T Interpolate(T[] points, float t)
		{
			var p = CurveUtil.Linear(points[0], points[points.Length - 1], t, this.sumFunction, this.scalarFunction);
			var p2 = CurveUtil.Interpolate(points, t, this.sumFunction, this.scalarFunction);

			p2.Tangent = CurveUtil.Tangent(points, t);
			// Crossing twice keeps only the part of the blended normal that is perpendicular to
			// the tangent, so after normalising, normal and tangent are at right angles.
			Vector3 b = Vector3.Cross(p2.Tangent, Vector3.Cross(p2.Normal, p2.Tangent));
			p2.Normal = b.normalized;

			p.Normal = p2.Normal;
			p.Tangent = p2.Tangent;
			p.Position = p2.Position;

			return p2;
		}

		public float Length(T[] points)
		{
			return CurveUtil.Length<T>(points);
		}
	}
}
