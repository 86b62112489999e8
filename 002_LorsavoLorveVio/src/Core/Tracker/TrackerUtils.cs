/*
 * Static helpers for converting and aligning poses, flipping pixel rows, and fitting the camera
 * image and projection to the screen; nothing is stored between calls, and results come back
 * through return values, out parameters or ref parameters. ConvertToCameraPose and
 * ConvertToTargetPose use the same inverse formula, so each one undoes the other. Orientation
 * changes for poses and projection matrices go through LandscapeLeft as a shared middle frame: a
 * ToLandscape step runs first, then a FromLandscape step. The size-based ComputeScaleForAspect
 * only forms two aspect ratios and passes them to the aspect-based overload.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
namespace Lorsavo.LorveVio.Core.Tracker {
    /// <summary>
    /// This class provides a list of utility methods related to tracking tasks.
    /// </summary>
    public static class TrackerUtils {
        /// <summary>
        /// Converts a target pose to a camera pose.
        /// A target pose represents the pose of a target in camera coordinate system.
        /// A camera pose represents the pose of a camera in target coordinate system.
        /// </summary>
        /// <param name="targetPosition">The position of the target.</param>
        /// <param name="targetRotation">The rotation of the target.</param>
        /// <param name="cameraPosition">The position of the camera.</param>
        /// <param name="cameraRotation">The rotation of the camera.</param>
        public static void ConvertToCameraPose(Vector3 targetPosition, Quaternion targetRotation,
            out Vector3 cameraPosition, out Quaternion cameraRotation) {
            // Inverts a rigid transform: the rotation becomes R⁻¹ and the translation becomes
            // R⁻¹·(−t). The rotation must be computed first because the position uses it. Example:
            // a target at (0,0,5) with identity rotation gives a camera at (0,0,−5).
            cameraRotation = Quaternion.Inverse(targetRotation);
            cameraPosition = cameraRotation * (-targetPosition);
        }

        /// <summary>
        /// Converts a camera pose to a target pose.
        /// A target pose represents the pose of a target in camera coordinate system.
        /// A camera pose represents the pose of a camera in target coordinate system.
        /// </summary>
        /// <param name="cameraPosition">The position of the camera.</param>
        /// <param name="cameraRotation">The rotation of the camera.</param>
        /// <param name="targetPosition">The position of the target.</param>
        /// <param name="targetRotation">The rotation of the target.</param>
        public static void ConvertToTargetPose(Vector3 cameraPosition, Quaternion cameraRotation,
            out Vector3 targetPosition, out Quaternion targetRotation) {
            // Same inverse as ConvertToCameraPose, so a round trip returns the original pose up to
            // float rounding: q·(−(q⁻¹·(−p))) = p.
            targetRotation = Quaternion.Inverse(cameraRotation);
            targetPosition = targetRotation * (-cameraPosition);
        }

        /// <summary>
        /// Aligns a camera pose to a world based on the given world position, world rotation and world scale.
        /// A camera pose is represented by the camera position and camera rotation in real world.
        /// The world is i.e. a virtual training surface that has a world position (transformation from real world to world),
        /// a world rotation (rotation from real world to world) and a world scale (scale from real world to world).
        /// The returned camera pose transforms world into camera.
        /// </summary>
        /// <param name="cameraPosition">The position of the camera.</param>
        /// <param name="cameraRotation">The rotation of the camera.</param>
        /// <param name="worldPosition">The position of the world.</param>
        /// <param name="worldRotation">The rotation of the world.</param>
        /// <param name="worldScale">The scale of the world.</param>
        /// <param name="alignedPosition">The aligned position of the camera.</param>
        /// <param name="alignedRotation">The aligned rotation of the camera.</param>
        public static void AlignCameraToWorld(Vector3 cameraPosition, Quaternion cameraRotation,
            Vector3 worldPosition, Quaternion worldRotation, float worldScale,
            out Vector3 alignedPosition, out Quaternion alignedRotation) {
            Quaternion rotInv = Quaternion.Inverse(worldRotation);
            // Subtracts the world origin before rotating into world axes; the order matters
            // because rotation and translation do not commute. Example: camera (2,0,0), world
            // (1,0,0), identity rotation and scale 2 end as (0.5,0,0).
            alignedPosition = rotInv * (cameraPosition - worldPosition);
            // Left-multiplying by the inverse world rotation expresses the camera rotation
            // relative to the world axes.
            alignedRotation = rotInv * cameraRotation;
            // Only the position is scaled; the rotation is unaffected. A worldScale of 0 makes
            // this factor infinite, so the components become infinity or NaN and no exception is
            // thrown.
            float worldScaleInv = 1f / worldScale;
            alignedPosition.x *= worldScaleInv;
            alignedPosition.y *= worldScaleInv;
            alignedPosition.z *= worldScaleInv;
        }

        /// <summary>
        /// Aligns a pose to a world based on the given world position, world rotation and world scale.
        /// A pose is represented by the camera position and camera rotation in pose coordinate system.
        /// The world is i.e. a virtual training surface that has a world position (transformation from real world to world),
        /// a world rotation (rotation from real world to world) and a world scale (scale from real world to world).
        /// The returned pose rotation transforms world into pose.
        /// The returned pose position transforms world origin into pose coordinate origin.
        /// </summary>
        /// <param name="posePosition">The position of the pose.</param>
        /// <param name="poseRotation">The rotation of the pose.</param>
        /// <param name="worldPosition">The position of the world.</param>
        /// <param name="worldRotation">The rotation of the world.</param>
        /// <param name="worldScale">The scale of the world.</param>
        /// <param name="alignedPosition">The aligned position of the pose.</param>
        /// <param name="alignedRotation">The aligned rotation of the pose.</param>
        public static void AlignPoseToWorld(Vector3 posePosition, Quaternion poseRotation,
            Vector3 worldPosition, Quaternion worldRotation, float worldScale,
            out Vector3 alignedPosition, out Quaternion alignedRotation) {
            // Composes the pose with the world transform, pose after world, instead of removing
            // the world as AlignCameraToWorld does. Example: pose (0,0,5) with identity rotation,
            // world (1,0,0) and scale 2 give (1,0,5), then (0.5,0,2.5).
            alignedPosition = posePosition + (poseRotation * worldPosition);
            // The world rotation acts first and the pose rotation is applied on top of it.
            alignedRotation = poseRotation * worldRotation;
            // The scale is applied after composing, so it shrinks the pose translation as well as
            // the rotated world offset; a zero scale behaves as in AlignCameraToWorld.
            float worldScaleInv = 1f / worldScale;
            alignedPosition.x *= worldScaleInv;
            alignedPosition.y *= worldScaleInv;
            alignedPosition.z *= worldScaleInv;
        }

        /// <summary>
        /// Flips pixels vertically.
        /// </summary>
        public static void FlipVertically(System.Array inputPixels, System.Array flippedPixels,
            int width, int height) {
            // Offsets count array elements, as Array.Copy does, not bytes. Rows are therefore
            // tightly packed at one element per pixel, and both arrays need at least width·height
            // elements.
            int stride = width;
            int src = 0;
            // Writing starts at the last row and moves up. Example: width 4, height 3 copies
            // source offsets 0, 4, 8 to destinations 8, 4, 0.
            int dst = (height - 1) * stride;
            // If height is 0, the loop body never runs and nothing is copied.
            for (int i = 0; i < height; ++i) {
                System.Array.Copy(inputPixels, src, flippedPixels, dst, width);
                src += stride;
                dst -= stride;
            }
        }

        /// <summary>
        /// Computes the scale for aspect ratio disparity between given camera frame size and screen size.
        /// </summary>
        /// <param name="cameraSize">The camera image size</param>
        /// <param name="screenSize">The screen size</param>
        /// <returns>The scale x and y by which to scale the camera image</returns>
        public static Vector2 ComputeScaleForAspect(Vector2 cameraSize, Vector2 screenSize,
            ScreenOrientation screenOrientation) {
            // Aspect is width divided by height; a zero height gives an infinite aspect.
            float cameraAspect = cameraSize.x / cameraSize.y;
            float screenAspect = screenSize.x / screenSize.y;

            return ComputeScaleForAspect(cameraAspect, screenAspect, screenOrientation);
        }

        /// <summary>
        /// Computes the scale for aspect ratio disparity between given camera aspect and screen aspect.
        /// </summary>
        /// <param name="cameraAspect">The camera image aspect</param>
        /// <param name="screenAspect">The screen aspect</param>
        /// <returns>
        /// The scale x and y by which to scale the camera image
        /// </returns>
        public static Vector2 ComputeScaleForAspect(float cameraAspect, float screenAspect, ScreenOrientation screenOrientation) {
            // Only the two portrait values count as portrait; every other ScreenOrientation value
            // is treated as landscape.
            bool isOrientationPortrait = screenOrientation == ScreenOrientation.Portrait ||
                screenOrientation == ScreenOrientation.PortraitUpsideDown;
            if (isOrientationPortrait) {
                // Inverting the camera aspect compares it in the screen's orientation. Example:
                // 16:9 (1.778) becomes 0.5625.
                cameraAspect = 1f / cameraAspect;
            }
            Vector2 result = Vector2.one;
            // The axis where the camera is relatively wider is scaled above 1 and the other axis
            // stays 1, so both results are at least 1. Landscape example: camera 1.778 and screen
            // 1.333 give x = 1.333, y = 1. Portrait example: 0.5625 against 0.75 gives x = 1, y =
            // 1.333.
            if (cameraAspect > screenAspect) {
                result.x = cameraAspect / screenAspect;
                result.y = 1f;
            } else {
                result.x = 1f;
                result.y = screenAspect / cameraAspect;
            }
            return result;
        }

        /// <summary>
        /// Computes the scale for resolution disparity between given camera frame size and texture size.
        /// </summary>
        /// <param name="cameraSize">The camera image size</param>
        /// <param name="textureSize">The readback texture size</param>
        /// <param name="scaleFactor">The scale factor</param>
        /// <returns>The scale x and y by which to scale the camera image</returns>
        public static Vector2 ComputeScaleForTexture(Vector2 cameraSize, Vector2 textureSize,
            ScreenOrientation screenOrientation, Vector2 scaleFactor) {
            // Per-axis ratio of camera size to texture size. Example: a 1280×720 camera with a
            // 640×360 texture gives (2,2); a zero texture dimension gives infinity.
            float xScale = cameraSize.x / textureSize.x;
            float yScale = cameraSize.y / textureSize.y;

            bool isOrientationPortrait = screenOrientation == ScreenOrientation.Portrait ||
                screenOrientation == ScreenOrientation.PortraitUpsideDown;
            // scaleFactor is a struct parameter, so swapping its axes for portrait changes only
            // the local copy and never the caller's value.
            if (isOrientationPortrait) {
                Swap(ref scaleFactor.x, ref scaleFactor.y);
            }
            // Each ratio is divided by its scale factor. Example: ratios (2,2) with factor (1,2)
            // in portrait swap to (2,1) and give (1,2).
            return new Vector2(xScale / scaleFactor.x, yScale / scaleFactor.y);
        }

        /// <summary>
        /// Converts the projection projection matrix from source orientation to destination orientation.
        /// </summary>
        /// <param name="projectionMatrix">The projection matrix</param>
        /// <param name="sourceOrientation">The source orientation</param>
        /// <param name="destOrientation">The destination orientation</param>
        /// <returns>converted projection matrix</returns>
        /// <remarks>We use unity projection matrix sementics for conversion: a(0, 0) =  2n / (r - l), a(0, 2) = (r + l) / (r - l),
        /// a(1, 1) = 2n / (t - b), a(1, 2) = (t + b) / (t - b)</remarks>
        public static Matrix4x4 ConvertProjectionMatrix(Matrix4x4 projectionMatrix, ScreenOrientation sourceOrientation,
            ScreenOrientation destOrientation) {
            // Using LandscapeLeft as the middle frame means each direction needs only one case per
            // orientation. An orientation with no case leaves the matrix unchanged in that step.
            Matrix4x4 landscapeMatrix = ConvertProjectionMatrixToLandscape(projectionMatrix, sourceOrientation);
            return ConvertProjectionMatrixFromLandscape(landscapeMatrix, destOrientation);
        }

        /// <summary>
        /// Rotation is applied only when ScreenUtils.IsPortrait answers differently for the two
        /// orientations. Otherwise position and rotation come back untouched, even between
        /// LandscapeLeft and LandscapeRight, which ConvertProjectionMatrix does convert.
        /// </summary>
        public static void ConvertPose(ref Vector3 position, ref Quaternion rotation, ScreenOrientation sourceOrientation, ScreenOrientation destOrientation) {
            if (ScreenUtils.IsPortrait(sourceOrientation) != ScreenUtils.IsPortrait(destOrientation)) {
                // Both steps pre-multiply by a rotation about Z, turning position and orientation
                // together in the outer frame.
                ConvertPoseToLandscape(ref position, ref rotation, sourceOrientation);
                ConvertPoseFromLandscape(ref position, ref rotation, destOrientation);
            }
        }

        private static void ConvertPoseToLandscape(ref Vector3 position, ref Quaternion rotation, ScreenOrientation sourceOrientation) {
            // Each case rotates about the Z axis; LandscapeLeft is the frame itself. Example:
            // Portrait turns +90°, so position (1,0,0) becomes (0,1,0).
            switch (sourceOrientation) {
                case ScreenOrientation.LandscapeLeft:
                    // Do nothing.
                    break;
                case ScreenOrientation.LandscapeRight: {
                    position = Quaternion.Euler(0, 0, 180) * position;
                    rotation = Quaternion.Euler(0, 0, 180) * rotation;
                }
                break;
                case ScreenOrientation.Portrait: {
                    position = Quaternion.Euler(0, 0, 90) * position;
                    rotation = Quaternion.Euler(0, 0, 90) * rotation;
                }
                break;
                case ScreenOrientation.PortraitUpsideDown: {
                    position = Quaternion.Euler(0, 0, -90) * position;
                    rotation = Quaternion.Euler(0, 0, -90) * rotation;
                }
                break;
            }
        }

        /// <summary>
        /// Applies the inverse of each ConvertPoseToLandscape rotation. A 180° turn is its own
        /// inverse, and each portrait case uses the opposite sign.
        /// </summary>
        private static void ConvertPoseFromLandscape(ref Vector3 position, ref Quaternion rotation, ScreenOrientation destOrientation) {
            switch (destOrientation) {
                case ScreenOrientation.LandscapeLeft: {
                    // Do nothing.
                }
                break;
                case ScreenOrientation.LandscapeRight: {
                    position = Quaternion.Euler(0, 0, 180) * position;
                    rotation = Quaternion.Euler(0, 0, 180) * rotation;
                }
                break;
                case ScreenOrientation.Portrait: {
                    // The −90° here undoes the +90° used for Portrait in ConvertPoseToLandscape,
                    // so Portrait to LandscapeLeft and back restores the pose.
                    position = Quaternion.Euler(0, 0, -90) * position;
                    rotation = Quaternion.Euler(0, 0, -90) * rotation;
                }
                break;
                case ScreenOrientation.PortraitUpsideDown: {
                    position = Quaternion.Euler(0, 0, 90) * position;
                    rotation = Quaternion.Euler(0, 0, 90) * rotation;
                }
                break;
            }
        }

        /// <summary>
        /// Matrix4x4 is a struct, so the edits below change a copy that is then returned.
        /// LandscapeLeft has no case and passes through unchanged.
        /// </summary>
        private static Matrix4x4 ConvertProjectionMatrixToLandscape(Matrix4x4 projectionMatrix,
            ScreenOrientation sourceOrientation) {
            switch (sourceOrientation) {
                case ScreenOrientation.LandscapeRight: {
                        // Following the remarks, entries (0,2) and (1,2) hold the principal point
                        // offsets; negating both mirrors them through the centre, which is a 180°
                        // turn.
                        projectionMatrix[0, 2] = -projectionMatrix[0, 2];
                        projectionMatrix[1, 2] = -projectionMatrix[1, 2];
                    }
                    break;
                case ScreenOrientation.Portrait: {
                        // A 90° turn exchanges width and height, so the horizontal and vertical
                        // focal scales at (0,0) and (1,1) trade places.
                        float horizontalFOVScale = projectionMatrix[0, 0];
                        projectionMatrix[0, 0] = projectionMatrix[1, 1];
                        projectionMatrix[1, 1] = horizontalFOVScale;
                        float principlePointX = projectionMatrix[0, 2];
                        // Rotates the principal offset by 90°: (a,b) becomes (−b,a) for Portrait,
                        // while PortraitUpsideDown below gives (b,−a).
                        projectionMatrix[0, 2] = -projectionMatrix[1, 2];
                        projectionMatrix[1, 2] = principlePointX;
                    }
                    break;
                case ScreenOrientation.PortraitUpsideDown: {
                        float horizontalFOVScale = projectionMatrix[0, 0];
                        projectionMatrix[0, 0] = projectionMatrix[1, 1];
                        projectionMatrix[1, 1] = horizontalFOVScale;
                        float principlePointX = projectionMatrix[0, 2];
                        projectionMatrix[0, 2] = projectionMatrix[1, 2];
                        projectionMatrix[1, 2] = -principlePointX;
                    }
                    break;
            }
            return projectionMatrix;
        }

        private static Matrix4x4 ConvertProjectionMatrixFromLandscape(Matrix4x4 projectionMatrix,
            ScreenOrientation destOrientation) {
            switch (destOrientation) {
                // Each case inverts its ConvertProjectionMatrixToLandscape counterpart. The focal
                // swap is its own inverse, and the portrait offset maps (x,y) to (y,−x), turning
                // (−b,a) back into (a,b).
                case ScreenOrientation.LandscapeRight: {
                        projectionMatrix[0, 2] = -projectionMatrix[0, 2];
                        projectionMatrix[1, 2] = -projectionMatrix[1, 2];
                    }
                    break;
                case ScreenOrientation.Portrait: {
                        float horizontalFOVScale = projectionMatrix[0, 0];
                        projectionMatrix[0, 0] = projectionMatrix[1, 1];
                        projectionMatrix[1, 1] = horizontalFOVScale;
                        float principlePointX = projectionMatrix[0, 2];
                        projectionMatrix[0, 2] = projectionMatrix[1, 2];
                        projectionMatrix[1, 2] = -principlePointX;
                    }
                    break;
                case ScreenOrientation.PortraitUpsideDown: {
                        float horizontalFOVScale = projectionMatrix[0, 0];
                        projectionMatrix[0, 0] = projectionMatrix[1, 1];
                        projectionMatrix[1, 1] = horizontalFOVScale;
                        float principlePointX = projectionMatrix[0, 2];
                        projectionMatrix[0, 2] = -projectionMatrix[1, 2];
                        projectionMatrix[1, 2] = principlePointX;
                    }
                    break;
            }
            return projectionMatrix;
        }

        /// <summary>
        /// Adjusts a frame mapping (texture offset and scale) made for the source orientation to the
        /// destination orientation. A quarter turn is left to the background's own rotation by
        /// orientation; between opposite orientations (half a turn) the y axis of the mapping is
        /// flipped. The same orientation changes nothing.
        /// </summary>
        public static void FlipFrameAxisYForOrientation(ScreenOrientation sourceOrientation, ScreenOrientation destOrientation,
            ref Vector2 offset, ref Vector2 scale) {
            if (sourceOrientation != destOrientation && ScreenUtils.IsPortrait(sourceOrientation) == ScreenUtils.IsPortrait(destOrientation)) {
                offset.y += scale.y;
                scale.y = -scale.y;
            }
        }

        /// <summary>
        /// Generic in-place exchange through ref parameters, used above to trade the scaleFactor
        /// axes.
        /// </summary>
        public static void Swap<T>(ref T a, ref T b) {
            T temp = a;
            a = b;
            b = temp;
        }
    }
}
