/*
 * Tests the curve model built from control points: straight and Bezier segments, lookups by arc
 * length, normalized and per-segment positions, tangents and normals, and enumerators that step
 * along a range. It also covers the line renderer and curve behaviour components, Catmull-Rom
 * interpolation and spherical coordinates. Most cases use a corner of two 10-unit legs, so each
 * expected point can be worked out by hand.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Experience;
using Lorsavo.LorveVio.Experience.Curves;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Curves
{
    public class CurveTests
    {
        /// <summary>
        /// Makes a curve point whose normal is up.
        /// </summary>
        static CurvePoint P(float x, float y, float z)
        {
            return new CurvePoint { Position = new Vector3(x, y, z), Normal = Vector3.up };
        }

        /// <summary>
        /// Previous and Next hold the inner points before and after the anchor. When both sides are
        /// null, as in Corner, the segment is straight.
        /// </summary>
        static BasicControlPoint Anchor(CurvePoint current, CurvePoint[] previous = null, CurvePoint[] next = null)
        {
            return new BasicControlPoint { Current = current, Previous = previous, Next = next };
        }

        // Two straight segments of length 10: (0,0,0) to (10,0,0) to (10,10,0).
        static BasicControlPoint[] Corner()
        {
            return new[] { Anchor(P(0, 0, 0)), Anchor(P(10, 0, 0)), Anchor(P(10, 10, 0)) };
        }

        static Curve<CurvePoint> NewCurve(BasicControlPoint[] points, bool closed = false)
        {
            // Passes CurvePoint's Sum and Scalar to the curve as its operations for combining
            // points.
            return new Curve<CurvePoint>(CurvePoint.Sum, CurvePoint.Scalar, points, closed);
        }

        static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void CurveFromControlPointsAnswersPointsLengthsAndSegments()
        {
            var curve = NewCurve(Corner());
            Assert.Equal(2, curve.SegmentCount);
            Assert.Equal(3, curve.ControlPoints);
            Assert.Equal(20f, curve.Length, 3);
            Assert.Equal(10f, curve.SegmentLength(1), 3);
            Assert.Equal(10f, curve.GetLengthAt(1), 3);
            // An int argument is a control point index and a float is a distance. GetPoint(1) is
            // the corner (10,0,0), and GetPoint(15f) is 5 units up the second leg, at (10,5,0).
            Near(new Vector3(10, 0, 0), curve.GetPoint(1).Position);
            Near(new Vector3(10, 10, 0), curve.GetPoint(2).Position);
            Near(new Vector3(10, 5, 0), curve.GetPoint(15f).Position);
            // Normalized 0.25 is a quarter of 20 units, which is (5,0,0), and 3 is clamped to the
            // end.
            Near(new Vector3(5, 0, 0), curve.GetPointNormalized(0.25f).Position);
            Near(new Vector3(10, 10, 0), curve.GetPointNormalized(3f).Position);
            var p = curve.GetPoint(5f);
            Near(Vector3.right, p.Tangent);
            // On the first leg the tangent is +x, and the normal stays perpendicular to it.
            Assert.Equal(0f, Vector3.Dot(p.Normal, p.Tangent), 4);
            // Segment 1 at normalized 0.25 is 2.5 units up that leg, at (10,2.5,0).
            Near(new Vector3(10, 2.5f, 0), curve.GetNormalizedSegmentPoint(1, 0.25f).Position);

            var closed = NewCurve(Corner(), true);
            Assert.Equal(3, closed.SegmentCount);
            // Closing adds a third segment from (10,10,0) back to the origin, sqrt(200) ≈ 14.14
            // long.
            Assert.Equal(20f + Mathf.Sqrt(200f), closed.Length, 3);
        }

        [Fact]
        public void SegmentsWithInnerPointsAreBezierCurvesMeasuredAlongTheirArc()
        {
            var a = P(0, 0, 0);
            var b = P(4, 0, 0);
            var c1 = P(0, 4, 0);
            var c2 = P(4, 4, 0);
            // The start anchor's Next point c1 and the end anchor's Previous point c2 make a cubic
            // Bezier from (0,0,0) to (4,0,0).
            var curve = NewCurve(new[] { Anchor(a, null, new[] { c1 }), Anchor(b, new[] { c2 }) });
            Assert.Equal(1, curve.SegmentCount);
            // At t = 0.5 the cubic gives 0.125a + 0.375c1 + 0.375c2 + 0.125b = (2,3,0). The
            // tangent there is horizontal, and at t = 0 it points toward c1.
            Near(new Vector3(2, 3, 0), curve.GetNormalizedSegmentPoint(0, 0.5f).Position);
            Near(Vector3.right, curve.GetNormalizedSegmentPoint(0, 0.5f).Tangent);
            Near(Vector3.up, curve.GetNormalizedSegmentPoint(0, 0f).Tangent);

            float arc = 0f;
            var last = a.Position;
            // Measures the same cubic with 2000 chords to get a reference length. The a term is
            // left out because a is the origin. Length must match it to two decimals, so Length is
            // measured along the arc.
            for (int i = 1; i <= 2000; i++)
            {
                float t = i / 2000f, u = 1 - t;
                var next = 3 * u * u * t * c1.Position + 3 * u * t * t * c2.Position + t * t * t * b.Position;
                arc += Vector3.Distance(last, next);
                last = next;
            }
            Assert.Equal(arc, curve.Length, 2);
            Near(a.Position, c1.Position - new Vector3(0, 4, 0));
        }

        [Fact]
        public void EnumeratorsWalkTheRangeInEqualStepsForwardAndBack()
        {
            var curve = NewCurve(Corner());
            // Stepping about 3 units over 20 gives 7 equal steps of 20/7. The first lands at
            // (20/7,0,0), the fifth at 100/7 lies on the second leg at y = 100/7 - 10, and the
            // seventh reaches the end.
            var forward = curve.GetEnumerator(3f);
            Near(Vector3.zero, forward.Current.Position);
            var seen = new List<Vector3>();
            while (forward.MoveNext()) seen.Add(forward.Current.Position);
            Near(new Vector3(20f / 7f, 0, 0), seen[0]);
            Near(new Vector3(10, 10, 0), seen[seen.Count - 1]);
            Assert.Equal(7, seen.Count);
            Assert.Contains(seen, v => (v - new Vector3(10, 20f * 5 / 7 - 10, 0)).magnitude < 1e-3f);

            // Going back from the end, the first step reaches (10,9,0), so steps are 1 unit long
            // and 20 of them reach the origin.
            var back = curve.GetEnumerator(true);
            Near(new Vector3(10, 10, 0), back.Current.Position);
            Assert.True(back.MoveNext());
            Near(new Vector3(10, 9, 0), back.Current.Position);
            int backSteps = 1;
            while (back.MoveNext()) backSteps++;
            Assert.Equal(20, backSteps);
            Near(Vector3.zero, back.Current.Position);

            // An int argument walks only that segment, starting at its first point, and
            // MoveNext(5f) advances 5 units.
            var segment = curve.GetEnumerator(1);
            Near(new Vector3(10, 0, 0), segment.Current.Position);
            Assert.True(segment.MoveNext(5f));
            Near(new Vector3(10, 5, 0), segment.Current.Position);

            // A range from 4 to 4 has no steps, and a disposed enumerator no longer moves.
            var empty = curve.GetEnumerator(4f, 4f, 1f);
            Assert.False(empty.MoveNext());
            forward.Dispose();
            Assert.False(forward.MoveNext());
        }

        [Fact]
        public void LineRendererCurveSamplesEachSegmentEvenlyIntoItsLine()
        {
            Host.Reset();
            var go = new GameObject("line");
            var lineCurve = go.AddComponent<LineRendererCurve>();
            // A resolution of 5 samples each 10-unit leg every 2.5 units, and the shared corner
            // appears once, so there are 5 + 5 - 1 = 9 positions.
            Host.SetSerializedFields(lineCurve, "controlPoints", Corner(), "segmentResolution", 5, "startWidth", 0.2f, "endWidth", 0.1f);
            Host.Step();

            var line = go.GetComponent<LineRenderer>();
            Assert.Equal(9, line.positionCount);
            for (int i = 0; i < 5; i++) Near(new Vector3(2.5f * i, 0, 0), line.GetPosition(i));
            for (int i = 5; i < 9; i++) Near(new Vector3(10, 2.5f * (i - 4), 0), line.GetPosition(i));
            Assert.Equal(0.2f, line.startWidth);
            Assert.Equal(0.1f, line.endWidth);
        }

        [Fact]
        public void ClosedCurveBehaviourStaysClosedWhenItsPointsAreReplaced()
        {
            Host.Reset();
            var behaviour = new GameObject("curve").AddComponent<BasicCurveBehaviour>();
            Host.SetSerializedFields(behaviour, "closedCurve", true, "controlPoints", Corner());
            // Setting the points through the property must keep the serialized closed flag, so
            // there are three segments.
            behaviour.ControlPoints = Corner();
            Assert.Equal(3, behaviour.Curve.SegmentCount);
        }

        [Fact]
        public void CatmullRomInterpolationPassesThroughItsPoints()
        {
            // The Catmull-Rom point passes through p1 at t = 0 and p2 at t = 1.
            Assert.Equal(1f, Interpolation.ComputePointOnCatmullRomCurve(0f, 1f, 3f, 4f, 0f));
            Assert.Equal(3f, Interpolation.ComputePointOnCatmullRomCurve(0f, 1f, 3f, 4f, 1f));
            // Time 0.5 is halfway along four evenly spaced values, 0.5 × 3 = 1.5, and 7 is clamped
            // to the last value.
            Assert.Equal(1.5f, Interpolation.GetValueAtTime(new[] { 0f, 1f, 2f, 3f }, 0.5f), 4);
            Assert.Equal(3f, Interpolation.GetValueAtTime(new[] { 0f, 1f, 2f, 3f }, 7f));
            Near(new Vector3(0, 0, 1.5f), Interpolation.GetValueAtTime(new[] { Vector3.zero, Vector3.forward, 2 * Vector3.forward, 3 * Vector3.forward }, 0.5f));

            // Three values go between each of the three pairs, so there are 4 + 3 × 3 = 13. Index
            // 5 is the first value inserted between 1 and 2, at 1.25.
            var added = Interpolation.InterpolateCatmullRom(new[] { 0f, 1f, 2f, 3f }, 3);
            Assert.Equal(13, added.Count);
            Assert.Equal(1.25f, added[5], 4);
            Assert.Equal(3f, added[12]);
            // Two points give a list of two, with nothing inserted.
            Assert.Equal(2, Interpolation.InterpolateCatmullRom(new List<Vector2> { Vector2.zero, Vector2.one }, 3).Count);

            var straight = new List<Vector3> { Vector3.zero, new Vector3(2, 0, 0), new Vector3(5, 0, 0) };
            // Five samples per pair give 2 × 4 + 1 = 9 points, with the inputs at indices 0, 4 and
            // 8. On this straight input they must stay on the x axis and keep increasing.
            var path = Interpolation.InterpolateCatmullParameterized(straight, 5, Interpolation.CatmullRomType.Centripetal);
            Assert.Equal(9, path.Count);
            Near(straight[0], path[0]);
            Near(straight[1], path[4]);
            Near(straight[2], path[8]);
            for (int i = 1; i < path.Count; i++)
            {
                Assert.Equal(0f, path[i].y, 4);
                Assert.True(path[i].x > path[i - 1].x);
            }
            // The path length sums the chords: 2 + 3 = 5.
            Assert.Equal(5f, Interpolation.GetPathLength(straight), 3);
        }

        [Fact]
        public void SphericalCoordinatesConvertBothWaysAndLerp()
        {
            // (0,0,2) gives radius 2 with both angles at π/2, and changing r rescales the same
            // direction.
            var s = new SphericalCoordinates(new Vector3(0, 0, 2));
            Assert.Equal(2f, s.r, 4);
            Assert.Equal(Mathf.PI / 2, s.theta, 4);
            Assert.Equal(Mathf.PI / 2, s.phi, 4);
            s.r = 3f;
            Near(new Vector3(0, 0, 3), s.xyz);
            // Latitude π/2 points straight up, and latitude 0 with longitude 0 points along +x.
            Near(new Vector3(0, 5, 0), SphericalCoordinates.CreateFromLatitudeAndLongitude(5f, Mathf.PI / 2, 0f).xyz);
            Near(new Vector3(2, 0, 0), SphericalCoordinates.CreateFromLatitudeAndLongitude(2f, 0f, 0f).xyz);
            Near(new Vector3(0, 0, 1), SphericalCoordinates.LerpXYZWithSpherical(new Vector3(1, 0, 0), new Vector3(0, 0, 1), 1f));
            // Lerping in spherical space keeps the radius, so halfway from +x to +z lands on the
            // unit circle at 45 degrees, not at the chord midpoint (0.5,0,0.5).
            Near(new Vector3(Mathf.Sqrt(0.5f), 0, Mathf.Sqrt(0.5f)), SphericalCoordinates.LerpXYZWithSpherical(new Vector3(1, 0, 0), new Vector3(0, 0, 1), 0.5f));
        }
    }
}
