using UnityEngine;
using Lorsavo.LorveVio.Core.Utils;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// Calculates a scale value for a source vector to fit, fill, etc. in a target vector.
    /// </summary>
    public class ScaleUtil
    {
        public ScaleUtil()
        {
        }

        public static Vector2 ScaleToTarget(Vector2 sourceVector, Vector2 targetVector, ScaleType scaleType)
        {
            switch (scaleType)
            {
                case ScaleType.Fit:
                    return ScaleToFit(sourceVector, targetVector);
                case ScaleType.FillX:
                    return ScaleToFillX(sourceVector, targetVector);
                case ScaleType.FillY:
                    return ScaleToFillY(sourceVector, targetVector);
                default:
                    return Vector2.one;
            }
        }

        /// <summary>
        /// Calculates a scale value to allow a source vector to fit into a target vector.
        /// </summary>
        /// <param name="sourceVector">The source vector.</param>
        /// <param name="targetVector">The target vector.</param>
        public static Vector2 ScaleToFit(Vector2 sourceVector, Vector2 targetVector)
        {
            Vector2 result = Vector2.one;
            float sourceRatio = sourceVector.x / sourceVector.y;
            float targetRatio = targetVector.x / targetVector.y;

            if (sourceRatio > 1)
            {
                // Landscape
                result.x = targetVector.x / sourceVector.x;

                if (sourceRatio < targetRatio)
                    result.x *= sourceRatio / targetRatio;

                var ratio1 = sourceVector.x / sourceVector.y;

                result.y = result.x / sourceRatio * ratio1;
            }
            else
            {
                // Portrait
                result.y = targetVector.y / sourceVector.y;

                if (sourceRatio > targetRatio)
                    result.y *= targetRatio / sourceRatio;

                var ratio2 = sourceVector.y / sourceVector.x;

                result.x = result.y * sourceRatio * ratio2;
            }

            return result;
        }

        /// <summary>
        /// Calculates a scale value to allow a source vector to fill a target vector at full x-scale.
        /// </summary>
        /// <param name="sourceVector">The source vector.</param>
        /// <param name="targetVector">The target vector.</param>
        public static Vector2 ScaleToFillX(Vector2 sourceVector, Vector2 targetVector)
        {
            Vector2 result = Vector2.one;
            var sourceRatio = sourceVector.x / sourceVector.y;

            result.x = targetVector.x / sourceVector.x;

            var ratio1 = sourceVector.x / sourceVector.y;

            result.y = result.x / sourceRatio * ratio1;
            return result;
        }

        /// <summary>
        /// Calculates a scale value to allow a source vector to fill a target vector at full y-scale.
        /// </summary>
        /// <param name="sourceVector">The source vector.</param>
        /// <param name="targetVector">The target vector.</param>
        public static Vector2 ScaleToFillY(Vector2 sourceVector, Vector2 targetVector)
        {
            Vector2 result = Vector2.one;
            var sourceRatio = sourceVector.x / sourceVector.y;

            result.y = targetVector.y / sourceVector.y;

            var ratio2 = sourceVector.y / sourceVector.x;

            result.x = result.y * sourceRatio * ratio2;

            return result;
        }
    }
}
