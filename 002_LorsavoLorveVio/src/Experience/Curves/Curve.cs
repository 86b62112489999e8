/*
 * Builds a curve from a flat list of control points grouped into segments, each segment keeping
 * its arc-length range along the curve. SetControlPoints feeds points through AddPoint, which
 * appends each anchor with its Previous and Next points, measures the new segment through the
 * interpolator and adds to the running length. Lookups by length go through FindSegment, which
 * picks the segment holding a position. GetSegmentPoints then copies that segment's points and the
 * interpolator evaluates them at a 0 to 1 parameter. CurveEnumerator walks a length range in equal
 * steps with the same lookup, and reuses the current segment until the position leaves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Curves
{
	public class Curve<T> where T : ICurvePoint
	{
		/// <summary>
		/// Step length, in the same units as Length, used by the enumerator overloads that take no
		/// delta.
		/// </summary>
		protected static readonly float DEFAULT_STEP_WIDTH = 1f;

		// Control Points info
		protected struct Segment
		{
			// Index where the segment's control points starts
			public int startIndex;
			// Indicates how many control points the segment has
			public int controlPointCount;

			// Curve length until this segment (length from the Start until this segment)
			public float lengthStart;
			// Curve length until the end of this segment
			public float lengthEnd;

			public float Length { get { return lengthEnd - lengthStart; } }

			// Return true if position is inside this segment
			public bool IsBetween(float pos)
			{
				// Both ends are inclusive, so a position on a shared boundary lies in both
				// neighbouring segments; FindSegment resolves it to the earlier one.
				return (lengthStart <= pos && pos <= lengthEnd);
			}

			// Convert position into segment normalized position
			public float NormalizedPosition(float pos)
			{
				var len = lengthEnd - lengthStart;
				// A zero-length segment always evaluates at its end.
				if (len <= 0.0f)  // Edge case
					return 1f;

				// Maps arc length to the segment parameter proportionally: lengthStart 4,
				// lengthEnd 10 and pos 7 give 0.5. Positions outside the range clamp to 0 or 1.
				return Mathf.Clamp01((pos - lengthStart) / len);
			}
		}

		/** CurveEnumerator Implementation **/
		protected class CurveEnumerator : ICurveEnumerator<T>
		{
			// Current segment being evaluated
			protected Segment currentSegment;
			// Represents the current point in curve
			protected T currentPoint;
			// The segment's curvePoints
			protected T[] segmentPoints;
			// Current position
			protected float position;
			// Enumerator step size
			protected float delta;
			// Start position
			protected float startPosition;
			// End position
			protected float endPosition;
			// Length of the enumeration path
			protected float length;
			// The curve path to be enumerated
			protected Curve<T> curve;

			// Defines if the path will be enumerated backwards
			protected float direction = 1f;

			public CurveEnumerator(Curve<T> curve, float start, float end, float delta)
			{
				this.curve = curve;
				// The walked distance is unsigned; the sign of travel is kept separately in
				// direction.
				this.length = Mathf.Abs(start - end);

				var numSteps = Mathf.Ceil(length / delta);
				// Shrinks delta so a whole number of steps covers the range: length 10 with delta
				// 3 gives 4 steps of 2.5. The 0.001 floor keeps the step positive when delta or
				// length is zero.
				this.delta = Mathf.Max(length / numSteps, 0.001f);  // adjust delta to fit complete steps in the path
				// Gives -1 for a backward walk and 0 when start equals end.
				this.direction = Math.Sign(end - start);
				this.position = start;
				this.startPosition = start;
				this.endPosition = end;

				// Reset evaluates the start point, so Current is valid before the first MoveNext.
				this.Reset();
			}

			/// <summary>
			/// Returns true if has next
			/// </summary>
			/// <returns></returns>
			public bool HasNext()
			{
				// Multiplying by direction lets one comparison serve both walking directions. The
				// test runs on the position before stepping: a step is left while the position lies
				// short of the end by more than a hundredth of a delta, so rounding in the summed
				// steps adds no step past the end.
				var v = (direction * this.position);
				var len = (direction * this.startPosition) - this.delta;
				var max = (direction * this.endPosition) - this.delta * 0.01f;
				return (len <= v && v < max);
			}

			/// <summary>
			/// Gets current CurvePoint
			/// </summary>
			public T Current
			{
				get
				{
					return this.currentPoint;
				}
			}

			/// <summary>
			/// Returns current curve point
			/// </summary>
			object IEnumerator.Current
			{
				get
				{
					return this.Current;
				}
			}

			/// <summary>
			/// Releases the enumerator from the curve allowing finalization 
			/// </summary>
			public void Dispose()
			{
				// After this, MoveNext returns false and Reset does nothing.
				this.curve = null;
			}

			/// <summary>
			/// Move enumerator to next curve point 
			/// </summary>
			/// <returns></returns>
			public bool MoveNext()
			{
				return this.MoveNext(delta);
			}

			/// <summary>
			/// Returns the point enumerator
			/// </summary>
			/// <returns></returns>
			public ICurveEnumerator<T> GetEnumerator()
			{
				return this;
			}

			/// <summary>
			/// Go to next curve point if any
			/// </summary>
			/// <param name="dt">override internal deta with specified dt</param>
			/// <returns></returns>
			public bool MoveNext(float dt)
			{
				// Covers start equal to end, where direction is 0 and stepping would never move
				// the position.
				if (this.length <= 0f)
				{
					return false;
				}

				if (this.curve != null && this.HasNext())
				{
					// The step is applied in the walk's direction, so dt is a distance and the
					// sign of travel comes from direction.
					this.position += dt * direction;

					// The segment and its copied points are refreshed only when the position
					// leaves the current segment, which avoids a lookup and an array copy on every
					// step.
					if (!this.currentSegment.IsBetween(this.position))
					{
						// Clamping keeps the lookup inside the curve when a step overshoots an
						// end; NormalizedPosition then clamps the parameter to that end's point.
						this.currentSegment = curve.FindSegment(Mathf.Clamp(this.position, 0f, this.curve.Length));
						this.segmentPoints = this.curve.GetSegmentPoints(this.currentSegment);
					}

					this.currentPoint = this.curve.interpolator.Interpolate(this.segmentPoints, this.currentSegment.NormalizedPosition(this.position));
					return true;
				}

				return false;
			}

			/// <summary>
			/// Resets the enumerator
			/// </summary>
			public void Reset()
			{
				if (this.curve != null)
				{
					// Rewinds to the start position and evaluates its point. MoveNext always steps
					// before evaluating, so after a Reset the start point can only be read through
					// Current.
					this.position = this.startPosition;
					this.currentSegment = curve.FindSegment(this.position);
					this.segmentPoints = this.curve.GetSegmentPoints(this.currentSegment);
					this.currentPoint = curve.interpolator.Interpolate(this.segmentPoints, this.currentSegment.NormalizedPosition(this.position));
				}
			}
		}

		/// <summary>
		/// Flattened point list holding each anchor's Current plus its Previous and Next points, in
		/// curve order; segments index into it.
		/// </summary>
		protected List<T> controlPoints = new List<T>();  // All curve control points
		/// <summary>
		/// One entry per pair of consecutive anchors, in order, with cumulative length ranges.
		/// </summary>
		protected List<Segment> segments = new List<Segment>();  // Control point info
		/// <summary>
		/// Equals the lengthEnd of the last segment once points are set.
		/// </summary>
		protected float totalLength;  // Full curve length

		/// <summary>
		/// Supplies both segment evaluation and the segment length measure used while building.
		/// </summary>
		protected IInterpolator<T> interpolator;

		// Empty constructor, control points must be set later
		public Curve(IInterpolator<T> interpolator)
		{
			this.interpolator = interpolator;
		}

		// Construtor with control points
		public Curve(IInterpolator<T> interpolator, IControlPoint<T>[] points, bool closed = false) : this(interpolator)
		{
			SetControlPoints(points, closed);
		}

		// Uses the given summation and multiplication functions 
		public Curve(Func<T, T, T> sum, Func<float, T, T> scalar) : this(new GenericInterpolator<T>(sum, scalar))
		{
		}

		// Uses the given summation and multiplication functions with a set of control points
		public Curve(Func<T, T, T> sum, Func<float, T, T> scalar, IControlPoint<T>[] points, bool closed = false) : this(new GenericInterpolator<T>(sum, scalar), points, closed)
		{
		}

		/// <summary>
		/// Returns the curve enumerator (walker)
		/// </summary>
		/// <returns></returns>
		public ICurveEnumerator<T> GetEnumerator()
		{
			return this.GetEnumerator(DEFAULT_STEP_WIDTH);
		}

		/// <summary>
		/// Returns the curve enumerator (walker)
		/// </summary>
		/// <returns></returns>
		public ICurveEnumerator<T> GetEnumerator(float delta)
		{
			return this.GetEnumerator(delta, false);
		}

		/// <summary>
		/// Returns the curve enumerator (walker)
		/// </summary>
		/// <param name="reverse">Direction of enumeration true = backwards, false = forward</param>
		/// <returns></returns>
		public ICurveEnumerator<T> GetEnumerator(bool reverse)
		{
			return this.GetEnumerator(DEFAULT_STEP_WIDTH, reverse);
		}

		/// <summary>
		/// Returns the curve enumerator (walker)
		/// </summary>
		/// <param name="delta">Step size for enumeration</param>
		/// <param name="reverse">Direction of enumeration true = backwards, false = forward</param>
		/// <returns></returns>
		public ICurveEnumerator<T> GetEnumerator(float delta, bool reverse)
		{
			if (reverse)
			{
				// A reverse walk runs from Length down to 0.
				return this.GetEnumerator(this.Length, 0f, delta);
			}

			return this.GetEnumerator(0f, this.Length, delta);
		}

		/// <summary>
		/// Returns a curve enumerator (walker) that is restricted to the specified segment
		/// </summary>
		/// <param name="segment"></param>
		/// <returns></returns>
		public ICurveEnumerator<T> GetEnumerator(int segment)
		{
			// Walks one segment's length range in steps of a tenth of its length, so about ten
			// steps.
			return this.GetEnumerator(this.segments[segment].lengthStart, this.segments[segment].lengthEnd, this.SegmentLength(segment) * 0.1f);
		}

		/// <summary>
		/// Returns a curve enumerator (walker)
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <param name="delta"></param>
		/// <returns></returns>
		public ICurveEnumerator<T> GetEnumerator(float start, float end, float delta)
		{
			// Only the step size is taken from delta; the direction comes from the order of start
			// and end.
			delta = Math.Abs(delta);
			return new CurveEnumerator(this, start, end, delta);
		}

		/// <summary>
		/// Returns the length of a specified segment
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public float SegmentLength(int index)
		{
			return segments[index].Length;
		}

		/// <summary>
		/// The total curve length
		/// </summary>
		public float Length
		{
			get { return totalLength; }
		}

		/// <summary>
		/// Number of curve segments.
		/// </summary>
		public int SegmentCount
		{
			get { return segments.Count; }
		}

		/// <summary>
		/// Number of control point (last + 1)
		/// </summary>
		public int ControlPoints
		{
			// Counts anchors, not entries of controlPoints, which also holds the Previous and Next
			// points.
			get { return SegmentCount + 1; }
		}

		/// <summary>
		/// Gives the arc length at an anchor. Anchor i sits at the end of segment i - 1, so index 2
		/// returns segments[1].lengthEnd.
		/// </summary>
		public float GetLengthAt(int controlPointIndex)
		{
			if (controlPointIndex == 0)
			{
				return 0.0f;
			}

			return segments[controlPointIndex - 1].lengthEnd;
		}

		/// <summary>
		/// Returns a normalized point from a segment
		/// </summary>
		/// <param name="segment">A segment index</param>
		/// <param name="position">Normalized position between 0 and 1</param>
		public T GetNormalizedSegmentPoint(int segment, float position)
		{
			Segment s = this.segments[segment];
			var points = this.GetSegmentPoints(s);

			// The position is a segment parameter, not an arc length.
			return interpolator.Interpolate(points, Mathf.Clamp01(position));
		}

		/// <summary>
		/// Extract the control point, the 0 point first point of the curve
		/// </summary>
		/// <param name="controlPoint"></param>
		/// <returns></returns>
		public T GetPoint(int controlPoint)
		{
			var seg = controlPoint;

			// Anchor i is the start of segment i, except the last anchor, which is the end of the
			// final segment.
			if (controlPoint >= this.segments.Count)  // last curve point, use end of curve segment
				seg--;

			Segment s = this.segments[seg];
			var points = this.GetSegmentPoints(s);
			// Anchors that own a segment evaluate at parameter 0, and the last anchor at 1: with 3
			// segments, GetPoint(3) returns segment 2 at its end.
			var normalizedPos = s.NormalizedPosition(seg >= controlPoint ? s.lengthStart : s.lengthEnd);

			return interpolator.Interpolate(points, normalizedPos);
		}

		/// <summary>
		/// Extract curve point on the spline curve, using [0, Length] positions
		/// </summary>
		/// <param name="position">A [0, Length] position</param>
		/// <returns></returns>
		public T GetPoint(float position)
		{
			// Positions at or past Length resolve to the last segment and clamp to its end.
			Segment s = this.FindSegment(position);
			var points = this.GetSegmentPoints(s);
			float normalizedPos = s.NormalizedPosition(position);

			return interpolator.Interpolate(points, normalizedPos);
		}

		/// <summary>
		/// Extract curve point on the spline curve, using [0, 1] normalized position
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public T GetPointNormalized(float position)
		{
			// Scales a fraction to arc length: 0.25 on a curve of length 40 reads the point at 10.
			return this.GetPoint(Mathf.Clamp01(position) * this.totalLength);
		}

		/// <summary>
		/// Set the control points for curve spline
		/// </summary>
		/// <param name="points">An array of ControlPoints, at least 2 are required</param>
		public void SetControlPoints<TControlPoint>(TControlPoint[] points, bool closed = false) where TControlPoint : IControlPoint<T>
		{
			// Clearing first means a call with too few points leaves the curve with no segments.
			this.controlPoints.Clear();
			this.segments.Clear();

			// Fewer than two points cannot form a segment.
			if (points.Length < 2)
			{
				return;
			}

			// Add every control point, each one after the first forms a segment
			for (int i = 0; i < points.Length; i++)
			{
				AddPoint(points[i]);
			}

			if (closed)
			{
				// Closing repeats the first point, adding a segment back to the start that also
				// repeats that point's Previous and Next points.
				AddPoint(points[0]);
			}
		}

		/// <summary>
		/// Appends one anchor. Each anchor after the first closes a segment running from the
		/// previous anchor, through that anchor's Next and this one's Previous points, to this
		/// Current. This anchor's Next points are then queued for the following segment.
		/// </summary>
		protected void AddPoint(IControlPoint<T> pt)
		{
			if (this.controlPoints.Count > 0)
			{
				Segment seg = new Segment();

				if (this.segments.Count > 0)
				{
					var lastSeg = this.segments[this.segments.Count - 1];
					// The new segment starts on the previous segment's last point, so neighbours
					// share it: a first segment at 0 with 4 points makes the next start at index
					// 3.
					seg.startIndex = lastSeg.startIndex + lastSeg.controlPointCount - 1;
					seg.lengthStart = lastSeg.lengthEnd;
				}
				else
				{
					// At the second anchor overall, the first segment starts at the first point
					// and the running length restarts from zero.
					seg.startIndex = 0;
					seg.lengthStart = 0f;
					this.totalLength = 0f;
				}

				if (pt.Previous != null && pt.Previous.Length > 0)  // Points preceding the current one in this segment
				{
					this.controlPoints.AddRange(pt.Previous);
				}

				this.controlPoints.Add(pt.Current);
				// Spans everything appended since startIndex: a first anchor with one Next point
				// and a second with one Previous point give 4 points.
				seg.controlPointCount = this.controlPoints.Count - seg.startIndex;

				// Calculate segment length
				var sp = new T[seg.controlPointCount];
				this.controlPoints.CopyTo(seg.startIndex, sp, 0, seg.controlPointCount);
				// Lengths accumulate, so each segment's range starts where the previous one ended.
				seg.lengthEnd = seg.lengthStart + this.interpolator.Length(sp);
				this.totalLength = seg.lengthEnd;

				this.segments.Add(seg);
			}
			else
			{
				// The first anchor only seeds the list, so its Previous points are never used.
				this.controlPoints.Add(pt.Current);
			}

			if (pt.Next != null && pt.Next.Length > 0)  // Add any Next points for continuity of next segment
			{
				// These go after Current so they become the inner points of the next segment.
				this.controlPoints.AddRange(pt.Next);
			}
		}

		// Generate segment points array containing all segment points
		protected T[] GetSegmentPoints(Segment seg)
		{
			// Returns a fresh copy on every call.
			T[] points = new T[seg.controlPointCount];

			// Add segment 'control points'
			for (int i = 0; i < seg.controlPointCount; i++)
			{
				points[i] = this.controlPoints[i + seg.startIndex];
			}

			return points;
		}

		// Return the curve segment corresponding to a point of the curve.
		protected Segment FindSegment(float pos)
		{
			if (pos >= this.totalLength)
			{
				// Also covers positions past the end, so a caller that overshoots gets the final
				// segment.
				return this.segments[segments.Count - 1];
			}

			// On a boundary shared by two segments, Find returns the first match, which is the
			// earlier segment.
			return this.segments.Find(s => s.IsBetween(pos));
		}
	}
}
