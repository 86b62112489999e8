/*
 * Bezier evaluation of a curve segment of any degree: the segment's points are blended with the
 * Bernstein polynomials through the caller's sum and scale functions, so the result is a new point.
 * Tangent and Length work on the positions alone.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Curves
{
	public static class CurveUtil
	{
		// Chords used to measure a segment
		private const int LengthSamples = 64;

		public static T Linear<T>(T a, T b, float t, Func<T, T, T> sum, Func<float, T, T> scalar)
		{
			return sum(scalar(1f - t, a), scalar(t, b));
		}

		public static T Interpolate<T>(T[] points, float t, Func<T, T, T> sum, Func<float, T, T> scalar)
		{
			int n = points.Length - 1;
			T result = scalar(Bernstein(n, 0, t), points[0]);
			for (int i = 1; i <= n; i++)
			{
				result = sum(result, scalar(Bernstein(n, i, t), points[i]));
			}
			return result;
		}

		/// <summary>
		/// The unit direction of the segment at t (zero where the segment does not move).
		/// </summary>
		public static Vector3 Tangent<T>(T[] points, float t) where T : ICurvePoint
		{
			int n = points.Length - 1;
			var derivative = Vector3.zero;
			for (int i = 0; i < n; i++)
			{
				derivative += Bernstein(n - 1, i, t) * (points[i + 1].Position - points[i].Position);
			}
			return derivative.normalized;
		}

		public static float Length<T>(T[] points) where T : ICurvePoint
		{
			float length = 0f;
			var last = Position(points, 0f);
			for (int i = 1; i <= LengthSamples; i++)
			{
				var next = Position(points, (float)i / LengthSamples);
				length += Vector3.Distance(last, next);
				last = next;
			}
			return length;
		}

		private static Vector3 Position<T>(T[] points, float t) where T : ICurvePoint
		{
			int n = points.Length - 1;
			var position = Vector3.zero;
			for (int i = 0; i <= n; i++)
			{
				position += Bernstein(n, i, t) * points[i].Position;
			}
			return position;
		}

		private static float Bernstein(int n, int i, float t)
		{
			float binomial = 1f;
			for (int k = 1; k <= i; k++)
			{
				binomial = binomial * (n - i + k) / k;
			}
			return binomial * Mathf.Pow(t, i) * Mathf.Pow(1f - t, n - i);
		}
	}
}
