using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience {

    /// <summary>
    /// Static interpolation library.
    /// </summary>
    public static class Interpolation {

        /// <summary>
        /// Calculates the catmull rom.
        /// P0, P1, P2 and P3 are four points where the curve is kept between P1 and P2,
        /// while P0 and P3 are needed for calculating smooth tangents at the points.
        /// </summary>
        /// <returns>The catmull rom.</returns>
        /// <param name="p0">P 0.</param>
        /// <param name="p1">P 1.</param>
        /// <param name="p2">P 2.</param>
        /// <param name="p3">P 3.</param>
        /// <param name="t">T.</param>
        public static float ComputePointOnCatmullRomCurve(float p0, float p1, float p2, float p3, float t) {
            return (-0.5f * p0 + 1.5f * p1 - 1.5f * p2 + 0.5f * p3) * (t * t * t) +
                (1f * p0 - 2.5f * p1 + 2f * p2 - 0.5f * p3) * (t * t) +
                (-0.5f * p0 + 0.5f * p2) * t +
                1f * p1;
        }

        public static Vector2 ComputePointOnCatmullRomCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t) {
            return (-0.5f * p0 + 1.5f * p1 - 1.5f * p2 + 0.5f * p3) * (t * t * t) +
                (1f * p0 - 2.5f * p1 + 2f * p2 - 0.5f * p3) * (t * t) +
                (-0.5f * p0 + 0.5f * p2) * t +
                1f * p1;
        }

        public static Vector3 ComputePointOnCatmullRomCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
            return (-0.5f * p0 + 1.5f * p1 - 1.5f * p2 + 0.5f * p3) * (t * t * t) +
                (1f * p0 - 2.5f * p1 + 2f * p2 - 0.5f * p3) * (t * t) +
                (-0.5f * p0 + 0.5f * p2) * t +
                1f * p1;
        }

        /// <summary>
        /// Interpolates the points with a parameterized Catmull-Rom curve.
        /// </summary>
        /// <returns>The interpolated points.</returns>
        /// <param name="points">Points.</param>
        /// <param name="pointsPerSegment">Points per segment.</param>
        /// <param name="curveType">The curve type.</param>
        public static List<Vector2> InterpolateCatmullParameterized(IList<Vector2> points, int pointsPerSegment, CatmullRomType curveType) {
            List<Vector2> list = new List<Vector2>();

            if (points.Count < 2) {
                return list;
            }

            list.Add(points[0]);

            for (int i = 0; i < points.Count - 1; i++) {
                Vector3 p0 = points[i];
                Vector3 p1 = points[i + 1];
                Vector3 p2;

                if (i == 0) {
                    p2 = (p0) + (p0 - p1);
                }
                else {
                    p2 = points[i - 1];
                }

                Vector3 p3;
                if (i + 2 < points.Count) {
                    p3 = points[i + 2];
                }
                else {
                    p3 = p1 + (p1 - p0);
                }

                IList<Vector3> interpolatedVectors = InterpolateCatmullParameterizedInternal(pointsPerSegment, curveType, p2, p0, p1, p3);

                foreach (Vector3 v in interpolatedVectors) {
                    list.Add(v);
                }

                list.Add(p1);
            }

            return list;
        }

        /// <summary>
        /// Interpolates the points with a parameterized Catmull-Rom curve.
        /// </summary>
        /// <returns>The interpolated points.</returns>
        /// <param name="points">Points.</param>
        /// <param name="pointsPerSegment">Points per segment.</param>
        /// <param name="curveType">The curve type.</param>
        public static List<Vector3> InterpolateCatmullParameterized(IList<Vector3> points, int pointsPerSegment, CatmullRomType curveType) {
            List<Vector3> list = new List<Vector3>();

            if (points.Count < 2) {
                return list;
            }

            list.Add(points[0]);

            for (int i = 0; i < points.Count - 1; i++) {
                Vector3 p0 = points[i];
                Vector3 p1 = points[i + 1];
                Vector3 p2;

                if (i == 0) {
                    p2 = (p0) + (p0 - p1);
                }
                else {
                    p2 = points[i - 1];
                }

                Vector3 p3;
                if (i + 2 < points.Count) {
                    p3 = points[i + 2];
                }
                else {
                    p3 = p1 + (p1 - p0);
                }

                list.AddRange(InterpolateCatmullParameterizedInternal(pointsPerSegment, curveType, p2, p0, p1, p3));
                list.Add(p1);
            }

            return list;
        }

        private static IList<Vector3> InterpolateCatmullParameterizedInternal(int pointsPerSegment, CatmullRomType curveType, params Vector3[] points) {
            List<Vector3> list = new List<Vector3>();
            float[] parameterArray = new float[4];
            for (int t = 0; t < 4; t++) {
                parameterArray[t] = t;
            }

            // defaults for "uniform" curve
            float parameterArrayP1 = 1;
            float parameterArrayP2 = 2;

            // change default parameters for "chordal" and "centripetal"
            if (curveType != CatmullRomType.Uniform) {
                float parameter = 0; // arbitrary initialization
                for (int p = 1; p < 4; p++) {
                    float deltaX = points[p].x - points[p - 1].x;
                    float deltaY = points[p].y - points[p - 1].y;
                    float deltaZ = points[p].z - points[p - 1].z;
                    // Euclidean distance formula
                    if (curveType == CatmullRomType.Centripetal) {
                        parameter += Mathf.Pow(deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ, 0.25f);
                    }
                    else { // "chordal"
                        parameter += Mathf.Pow(deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ, 0.5f);
                    }

                    parameterArray[p] = parameter;
                }

                parameterArrayP1 = parameterArray[1];
                parameterArrayP2 = parameterArray[2];
            }

            int lastpos = pointsPerSegment - 1;
            // Normal interpolated pointsPerSegment go from 1 - lastpos
            for (int cnt = 1; cnt < lastpos; cnt++) {
                float xVal = InterpolateParameterized(points[0].x, points[1].x, points[2].x, points[3].x,
                    parameterArray[0], parameterArray[1], parameterArray[2], parameterArray[3],
                    parameterArrayP1 + (cnt * (parameterArrayP2 - parameterArrayP1) / lastpos));
                float yVal = InterpolateParameterized(points[0].y, points[1].y, points[2].y, points[3].y,
                    parameterArray[0], parameterArray[1], parameterArray[2], parameterArray[3],
                    parameterArrayP1 + (cnt * (parameterArrayP2 - parameterArrayP1) / lastpos));
                float zVal = InterpolateParameterized(points[0].z, points[1].z, points[2].z, points[3].z,
                    parameterArray[0], parameterArray[1], parameterArray[2], parameterArray[3],
                    parameterArrayP1 + (cnt * (parameterArrayP2 - parameterArrayP1) / lastpos));
                list.Add(new Vector3(xVal, yVal, zVal));
            }

            return list;
        }

        public static float InterpolateParameterized(float p0, float p1, float p2, float p3, float time0, float time1, float time2, float time3, float parameter) {
            var a = p0 * (time1 - parameter) / (time1 - time0) + p1 * (parameter - time0) / (time1 - time0);
            var b = p1 * (time2 - parameter) / (time2 - time1) + p2 * (parameter - time1) / (time2 - time1);
            var c = p2 * (time3 - parameter) / (time3 - time2) + p3 * (parameter - time2) / (time3 - time2);

            var d = a * (time2 - parameter) / (time2 - time0) + b * (parameter - time0) / (time2 - time0);
            var e = b * (time3 - parameter) / (time3 - time1) + c * (parameter - time1) / (time3 - time1);

            var f = d * (time2 - parameter) / (time2 - time1) + e * (parameter - time1) / (time2 - time1);

            return f;
        }

        /// <summary>
        /// Returns an interpolated Value located at linearPosition.
        /// Interpolation is done with a spline-curve through all given points.
        /// </summary>
        /// <param name="theItems">Value List.</param>
        /// <param name="theTime">Time from Zero to One pointing on the curve.</param>
        /// <returns>The value.</returns>
        public static float GetValueAtTime(IList<float> theItems, float theTime) {
            theTime = Mathf.Clamp01(theTime);

            if (theItems.Count == 0) {
                return 0;
            }

            if (theItems.Count == 1) {
                return theItems[0];
            }

            if (theTime <= 0) {
                return theItems[0];
            }

            if (theTime >= 1) {
                return theItems[theItems.Count - 1];
            }

            // calculate P0 to P3 for Catmull-Rom interpolation
            float p0, p1, p2, p3;

            // calculate the index of the calculated P0 position.
            //  --------------- -->    t
            //  0                   1
            //  0      1       2
            // < t1 >
            int indexOfP1 = Mathf.FloorToInt(theTime * (theItems.Count - 1));

            // setup P0
            if (indexOfP1 - 1 >= 0) {
                p0 = theItems[indexOfP1 - 1];
            }
            else {
                // p0 is equal to p1 because there is not earlier value
                p0 = theItems[0];
            }

            // setup P1
            p1 = theItems[indexOfP1];

            // setup P2
            p2 = theItems[indexOfP1 + 1];

            // setup P3
            if (indexOfP1 + 2 < theItems.Count) {
                p3 = theItems[indexOfP1 + 2];
            }
            else {
                // p3 is equal to p2 because there is not later value
                p3 = theItems[theItems.Count - 1];
            }

            // linear interpolate t between p1 and p2, with a linear distribution t is not changed
            float t = theTime * (theItems.Count - 1) - indexOfP1;
            return ComputePointOnCatmullRomCurve(p0, p1, p2, p3, t);
        }

        /// <summary>
        /// Returns an interpolated Value located at linearPosition.
        /// Interpolation is done with a spline-curve through all given points.
        /// </summary>
        /// <param name="theItems">Value List.</param>
        /// <param name="theTime">Time from Zero to One pointing on the curve.</param>
        /// <returns>The value.</returns>
        public static Vector3 GetValueAtTime(IList<Vector3> theItems, float theTime) {
            theTime = Mathf.Clamp01(theTime);

            if (theItems.Count == 0) {
                return Vector3.zero;
            }

            if (theItems.Count == 1) {
                return theItems[0];
            }

            if (theTime <= 0) {
                return theItems[0];
            }

            if (theTime >= 1) {
                return theItems[theItems.Count - 1];
            }

            // calculate P0 to P3 for Catmull-Rom interpolation
            Vector3 p0, p1, p2, p3;

            // calculate the index of the calculated P0 position.
            //  --------------- -->    t
            //  0                   1
            //  0      1       2
            // < t1 >
            int indexOfP1 = Mathf.FloorToInt(theTime * (theItems.Count - 1));

            // setup P0
            if (indexOfP1 - 1 >= 0) {
                p0 = theItems[indexOfP1 - 1];
            }
            else {
                // p0 is equal to p1 because there is not earlier value
                p0 = theItems[0];
            }

            // setup P1
            p1 = theItems[indexOfP1];

            // setup P2
            p2 = theItems[indexOfP1 + 1];

            // setup P3
            if (indexOfP1 + 2 < theItems.Count) {
                p3 = theItems[indexOfP1 + 2];
            }
            else {
                // p3 is equal to p2 because there is not later value
                p3 = theItems[theItems.Count - 1];
            }

            // linear interpolate t between p1 and p2, with a linear distribution t is not changed
            float t = theTime * (theItems.Count - 1) - indexOfP1;
            return ComputePointOnCatmullRomCurve(p0, p1, p2, p3, t);
        }

        /// <summary>
        /// Returns an path between theListOfPoints where a values each. This disables the sharp edges and interpolates the
        /// theAddPoints between the existing points.
        /// </summary>
        /// <param name="theList">List of float.</param>
        /// <param name="theAddPoints">The count of points to add between the original values.</param>
        public static IList<float> InterpolateCatmullRom(IList<float> theList, int theAddPoints) {
            // cancel operation
            if (theList.Count < 3) {
                return theList;
            }

            if (theAddPoints < 1) {
                return theList;
            }

            float coeff = 1f / (theAddPoints + 1f);
            List<float> res = new List<float>();

            // calculate P0 to P3 for Catmull-Rom interpolation
            float p0, p1, p2, p3;
            for (int i = 0; i < theList.Count - 1; i++) {
                if (i - 1 >= 0) {
                    p0 = theList[i - 1];
                }
                else {
                    // p0 is equal to p1 because there is not earlier value
                    p0 = theList[0];
                }

                p1 = theList[i];

                p2 = theList[i + 1];

                if (i + 2 < theList.Count) {
                    p3 = theList[i + 2];
                }
                else {
                    // p3 is equal to p2 because there is not later value
                    p3 = theList[theList.Count - 1];
                }

                for (int index = 0; index < theAddPoints + 1; index++) {
                    res.Add(ComputePointOnCatmullRomCurve(p0, p1, p2, p3, (index * coeff)));
                }
            }

            res.Add(theList[theList.Count - 1]);

            return res;
        }

        public static List<Vector2> InterpolateCatmullRom(IList<Vector2> theList, int theAddPoints) {
            // cancel operation
            if (theList.Count < 3) {
                return new List<Vector2>(theList);
            }

            if (theAddPoints < 1) {
                return new List<Vector2>(theList);
            }

            float coeff = 1f / (theAddPoints + 1f);
            List<Vector2> res = new List<Vector2>();

            // calculate P0 to P3 for Catmull-Rom interpolation
            Vector2 p0, p1, p2, p3;
            for (int i = 0; i < theList.Count - 1; i++) {
                if (i - 1 >= 0) {
                    p0 = theList[i - 1];
                }
                else {
                    // p0 is equal to p1 because there is not earlier value
                    p0 = theList[0];
                }

                p1 = theList[i];

                p2 = theList[i + 1];

                if (i + 2 < theList.Count) {
                    p3 = theList[i + 2];
                }
                else {
                    // p3 is equal to p2 because there is not later value
                    p3 = theList[theList.Count - 1];
                }

                for (int index = 0; index < theAddPoints + 1; index++) {
                    res.Add(ComputePointOnCatmullRomCurve(p0, p1, p2, p3, (index * coeff)));
                }
            }

            res.Add(theList[theList.Count - 1]);

            return res;
        }

        /// <summary>
        /// Returns an path between theListOfPoints where a values each. This disables the sharp edges and interpolates the theAddPoints between the existing points.
        /// </summary>
        /// <param name="theList">List of Vector3.</param>
        /// <param name="theAddPoints">The count of points to add between the original values.</param>
        public static IList<Vector3> InterpolateCatmullRom(IList<Vector3> theList, int theAddPoints) {
            // cancel operation
            if (theList.Count < 3) {
                return theList;
            }

            if (theAddPoints < 1) {
                return theList;
            }

            float coeff = 1f / (theAddPoints + 1f);
            List<Vector3> res = new List<Vector3>();

            // calculate P0 to P3 for Catmull-Rom interpolation
            Vector3 p0, p1, p2, p3;
            for (int i = 0; i < theList.Count - 1; i++) {
                if (i - 1 >= 0) {
                    p0 = theList[i - 1];
                }
                else {
                    // p0 is equal to p1 because there is not earlier value
                    p0 = theList[0];
                }

                p1 = theList[i];

                p2 = theList[i + 1];

                if (i + 2 < theList.Count) {
                    p3 = theList[i + 2];
                }
                else {
                    // p3 is equal to p2 because there is not later value
                    p3 = theList[theList.Count - 1];
                }

                for (int index = 0; index < theAddPoints + 1; index++) {
                    res.Add(ComputePointOnCatmullRomCurve(p0, p1, p2, p3, (index * coeff)));
                }
            }

            res.Add(theList[theList.Count - 1]);

            return res;
        }

        public static float GetPathLength(IList<Vector3> theList, int smoothingPoints = 20) {
            IList<Vector3> smoothResult = Interpolation.InterpolateCatmullRom(theList, smoothingPoints);

            float length = 0;
            for (int i = 1; i < smoothResult.Count; i++) {
                length += Vector3.Distance(smoothResult[i - 1], smoothResult[i]);
            }

            return length;
        }

        public enum CatmullRomType {
            /// <summary>
            /// Normal calculation where distance between points is not respected in interpolation.
            /// </summary>
            Uniform,
            /// <summary>
            /// Catmull-Rom Interpolation which reduce loop.
            /// </summary>
            Centripetal,
            /// <summary>
            /// Catmull-Rom Interpolation which may have loop but follow points very closely.
            /// </summary>
            Chordal
        }
    }

    public class SphericalCoordinates {
        float _r, _theta, _phi;
        float _x, _y, _z;

        public SphericalCoordinates(float r, float theta, float phi) {
            _r = r;
            _theta = theta;
            _phi = phi;
            UpdateFromSpherical();
        }

        public SphericalCoordinates(UnityEngine.Vector3 xyz) {
            _x = xyz.x;
            _y = xyz.y;
            _z = xyz.z;
            UpdateFromXYZ();
        }

        public static SphericalCoordinates CreateFromLatitudeAndLongitude(float radius, float latitudeInRad, float longitudeInRad) {
            float theta = Mathf.PI / 2 - latitudeInRad;
            float phi = longitudeInRad;
            return new SphericalCoordinates(radius, theta, phi);
        }

        public Vector3 xyz {
            get { return new Vector3(_x, _y, _z); }
        }

        void UpdateFromSpherical() {
            _x = r * Mathf.Sin(_theta) * Mathf.Cos(_phi);
            _z = r * Mathf.Sin(_theta) * Mathf.Sin(_phi);
            _y = r * Mathf.Cos(_theta);
        }

        void UpdateFromXYZ() {
            _r = Mathf.Sqrt(_x * _x + _y * _y + _z * _z);
            _theta = r > 0f ? Mathf.Acos(_y / _r) : 0f;
            _phi = Mathf.Atan2(_z, _x);
        }

        public float r {
            get { return _r; }
            set {
                _r = value;
                UpdateFromSpherical();
            }
        }

        public float theta {
            get { return _theta; }
            set {
                _theta = value;
                UpdateFromSpherical();
            }
        }

        public float phi {
            get { return _phi; }
            set {
                _phi = value;
                UpdateFromSpherical();
            }
        }

        public float x {
            get { return _x; }
            set {
                _x = value;
                UpdateFromXYZ();
            }
        }

        public float y {
            get { return _y; }
            set {
                _y = value;
                UpdateFromXYZ();
            }
        }

        public float z {
            get { return _z; }
            set {
                _z = value;
                UpdateFromXYZ();
            }
        }

        public static SphericalCoordinates Lerp(SphericalCoordinates begin, SphericalCoordinates end, float time) {
            return new SphericalCoordinates(Mathf.Lerp(begin.r, end.r, time), Mathf.Lerp(begin.theta, end.theta, time), Mathf.Lerp(begin.phi, end.phi, time));
        }

        public static Vector3 LerpXYZWithSpherical(Vector3 begin, Vector3 end, float time) {
            return SphericalCoordinates.Lerp(new SphericalCoordinates(begin), new SphericalCoordinates(end), time).xyz;
        }

    }
}
