using UnityEngine;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// This class provides math common math functions not included in unity standard classes.
    /// </summary>
    public static class MathUtils
    {
        /// <summary>
        /// Computes the angle between two vectors.
        /// </summary>
        /// <param name="v1">V1.</param>
        /// <param name="v2">V2.</param>
        public static float AngleFull(this Vector2 v1, Vector2 v2)
        {
            var perp = new Vector2(v1.y, -v1.x);

            if (Vector2.Dot(perp, v2) >= 0)
            {
                return Vector2.Angle(v1, v2);
            }
            else
            {
                return 360 - Vector2.Angle(v1, v2);
            }
        }

        /// <summary>
        /// Computes the angle between two vectors.
        /// </summary>
        /// <param name="v1">V1.</param>
        /// <param name="v2">V2.</param>
        public static float AngleFull(this Vector3 v1, Vector3 v2)
        {
            var angle = Vector3.Angle(v1, v2);
            var sign = Mathf.Sign(Vector3.Cross(v1, v2).y);

            return (angle * sign + 360) % 360;
        }

        /// <summary>
        /// Calculates a SmoothDamp vector for angle data.
        /// </summary> 
        public static Vector3 SmoothDampEulerAngles(Vector3 currentAngles, Vector3 targetAngles, ref Vector3 currentVelocity, float smoothTime)
        {
            return new Vector3(
                Mathf.SmoothDampAngle(currentAngles.x, targetAngles.x, ref currentVelocity.x, smoothTime),
                Mathf.SmoothDampAngle(currentAngles.y, targetAngles.y, ref currentVelocity.y, smoothTime),
                Mathf.SmoothDampAngle(currentAngles.z, targetAngles.z, ref currentVelocity.z, smoothTime)
                );
        }

        /// <summary>
        /// Gets the fractional portion of a float value.
        /// </summary>
        /// <returns>The fractional part of the specified value.</returns>
        /// <param name="value">The float value.</param>
        public static float GetFractional(float value)
        {
            return value - (int)value;
        }

        /// <summary>
        /// Determines whether two vectors are located at the same side of a line.
        /// </summary>
        /// <param name="p1">first point on the line</param>
        /// <param name="p2">second point on the line</param>
        /// <param name="p">point to check</param>
        /// <param name="q">point to check</param>
        public static bool SameSide(Vector2 p1, Vector2 p2, Vector2 p, Vector2 q)
        {
            var cp1 = Vector3.Cross(p2 - p1, p - p1);
            var cp2 = Vector3.Cross(p2 - p1, q - p1);
            return Vector3.Dot(cp1, cp2) >= 0;
        }

        /// <summary>
        /// Determines whether a given point lies inside a triangle defined by three other points
        /// </summary>
        /// <param name="p1">point 1 of triangle</param>
        /// <param name="p2">point 2 of triangle</param>
        /// <param name="p3">point 3 of triangle</param>
        /// <param name="p">point to check</param>
        public static bool PointInTriangle(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p)
        {
            return SameSide(p1, p2, p3, p) && SameSide(p2, p3, p1, p) && SameSide(p1, p3, p2, p);
        }

        /// <summary>
        /// Calculates a bounding box that fully encapsulates the triangle.
        /// </summary>
        /// <returns>The bounding box of triangle.</returns>
        /// <param name="p1">Point 1 of triangle</param>
        /// <param name="p2">Point 2 of triangle</param>
        /// <param name="p3">Point 3 of triangle</param>
        public static Rect GetBoundingBoxOfTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            var minX = Mathf.Min(p1.x, Mathf.Min(p2.x, p3.x));
            var minY = Mathf.Min(p1.y, Mathf.Min(p2.y, p3.y));

            var maxX = Mathf.Max(p1.x, Mathf.Max(p2.x, p3.x));
            var maxY = Mathf.Max(p1.y, Mathf.Max(p2.y, p3.y));

            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// A function that rotates one position and rotation around another arbitrary position and ration
        /// </summary>
        /// <param name="point">The position to rotate</param>
        /// <param name="pivot">The pivot point to rotate around</param>
        /// <param name="angles">The rotation to perform</param>
        /// <returns>The rotated position</returns>
        public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            Vector3 dir = point - pivot; // get point direction relative to pivot
            dir = Quaternion.Euler(angles) * dir; // rotate it
            point = dir + pivot; // calculate rotated point
            return point; // return it
        }
    }
}
