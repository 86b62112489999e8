/*
 * Turns 2D drag input into rotations of a model about axes fixed to the viewer, the main camera or
 * the world, and pulls its orientation back inside angle limits every frame. Rotate scales the
 * input by sensitivity, and ConvertRotation maps it onto the viewer axes expressed in model-local
 * space. The result is appended to the rotated transform's localRotation, and the input is kept as
 * lastRotation for optional inertia in Update. SetRotationAxis can put a viewer-aligned helper
 * parent above the model. While it exists, ModelTransformInternal points at the helper, so every
 * read and write of the rotation goes to the helper instead of the model.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectRotation
{
    public class ScreenRelativeObjectRotator : MonoBehaviourWithLogger
    {
        public enum ViewerSystem
        {
            World,
            CameraMain
        }

        [SerializeField] private bool lockXAxis;

        [SerializeField] private bool lockYAxis;

        [SerializeField] public Camera viewerCamera;

        [SerializeField] [HideInInspector] public bool useAngleXLimits = true;

        [SerializeField] [HideInInspector] public float angleLimitXMin = -90;

        [SerializeField] [HideInInspector] public float angleLimitXMax = 90;

        [SerializeField] [HideInInspector] public bool useAngleYLimits = true;

        [SerializeField] [HideInInspector] public float angleLimitYMin = -30;

        [SerializeField] [HideInInspector] public float angleLimitYMax = 30;

        [SerializeField] private bool autoCorrect3RdDimension = true;

        /// <summary>
        /// Multiplied by Time.deltaTime and by the deviation in degrees, then clamped to the
        /// deviation. At 0.016 s per frame a 2° roll gives 3200°, which clamps to 2°, so the roll
        /// is removed in a single frame.
        /// </summary>
        [SerializeField] private float autoCorrectSpeed = 100000;

        [SerializeField] private bool autoCorrectLinear;

        [SerializeField] private bool useStartObjectRotDefault;

        [SerializeField] private Transform modelToRotate;

        [SerializeField] private ViewerSystem viewerSystem = ViewerSystem.CameraMain;

        [SerializeField] private Vector3 rotationAxisUp = Vector3.down;

        [SerializeField] private Vector3 rotationAxisRight = Vector3.left;

        [SerializeField] private bool usePhysics;

        [SerializeField] private float physicsFriction = 1;

        [SerializeField] private float sensitivity = 100;

        /// <summary>
        /// Scaled input from the last Rotate call. With usePhysics on, it is applied again each
        /// frame as inertia.
        /// </summary>
        private Vector2 lastRotation = Vector2.zero;

        /// <summary>
        /// Helper parent created by SetRotationAxis. When it is not null, it is the transform that
        /// gets rotated instead of modelToRotate.
        /// </summary>
        private Transform transformDefaultRotation;
        private Quaternion rotationStart;
        private bool isTouched;

        private void Awake()
        {
            if (viewerCamera == null)
            {
                viewerCamera = Camera.main;
            }
        }

        private void Start()
        {
            // Captured before any helper exists, so it is the model's own local rotation, the
            // value that ResetRotToStart restores.
            rotationStart = ModelTransformInternal.localRotation;

            if (useStartObjectRotDefault)
            {
                SetCurrentRotationToAxis();
            }
        }

        private void Update()
        {
            // Inertia is applied once per frame and is not scaled by deltaTime, so the coasting
            // speed depends on frame rate.
            if (usePhysics && !isTouched)
            {
                ModelTransformInternal.localRotation *= ConvertRotation(lastRotation.x, lastRotation.y);
            }

            if (usePhysics && lastRotation.magnitude > 0)
            {
                // Keeps the direction and shrinks the magnitude by friction times deltaTime,
                // clamped at 0. With magnitude 2, friction 1 and a 0.02 s frame, it becomes 1.98.
                // The decay also runs while touched.
                lastRotation = lastRotation.normalized * Mathf.Clamp(lastRotation.magnitude - Time.deltaTime * physicsFriction, 0, 1000000);
            }

            // Limits are enforced every frame, whether or not usePhysics is on.
            var correction = GetCorrectionRotation();
            ModelTransformInternal.localRotation *= correction;
        }

        /// <summary>
        /// Quaternion.Lerp clamps percentage to 0..1. At 0.5 the rotation moves halfway toward the
        /// corrected orientation.
        /// </summary>
        public void DoCorrect(float percentage)
        {
            var correction = GetCorrectionRotation();
            ModelTransformInternal.localRotation *= Quaternion.Lerp(Quaternion.identity, correction, percentage);
        }

        public Vector3 axisUp => rotationAxisUp;

        public Vector3 axisRight => rotationAxisRight;

        /// <summary>
        /// Uses the camera's full local-to-world matrix only when in CameraMain mode and a camera
        /// is set. Otherwise the viewer axes are the world axes.
        /// </summary>
        public Matrix4x4 GetViewerSystem2WorldMatrix()
        {
            if (viewerSystem == ViewerSystem.CameraMain && viewerCamera != null)
            {
                return viewerCamera.transform.localToWorldMatrix;
            }

            return Matrix4x4.identity;
        }

        private Matrix4x4 GetModel2WorldMatrix()
        {
            return ModelTransformInternal.localToWorldMatrix;
        }

        private Quaternion GetViewerRotationWorld()
        {
            if (viewerSystem == ViewerSystem.CameraMain)
            {
                return viewerCamera.transform.rotation;
            }

            return Quaternion.identity;
        }

        private Quaternion GetModelRotationWorld()
        {
            return ModelTransformInternal.rotation;
        }

        /// <summary>
        /// Moves the configured axes from viewer space to world space, then into the rotated
        /// transform's local space. Post-multiplying localRotation by AngleAxis about those local
        /// axes then turns the model about screen-fixed axes. Angles are divided by modelToRotate's
        /// x scale: input 0.1 with sensitivity 100 gives 10°, or 5° at scale 2.
        /// </summary>
        private Quaternion ConvertRotation(float rotateLeftRight, float rotateUpDown)
        {
            var viewerSystem2WorldMatrix = GetViewerSystem2WorldMatrix();

            var rotationAxisUpWorld = viewerSystem2WorldMatrix.MultiplyVector(rotationAxisUp);
            var rotationAxisRightWorld = viewerSystem2WorldMatrix.MultiplyVector(rotationAxisRight);

            var rotationAxisUpModelLocal = ModelTransformInternal.InverseTransformDirection(rotationAxisUpWorld);
            var rotationAxisRightModelLocal = ModelTransformInternal.InverseTransformDirection(rotationAxisRightWorld);

            var finalRotation = Quaternion.identity;

            // lockYAxis suppresses vertical drag, which turns the model about the right axis.
            // lockXAxis suppresses horizontal drag, which turns it about the up axis.
            if (!lockYAxis)
            {
                finalRotation *= Quaternion.AngleAxis(-rotateUpDown / modelToRotate.localScale.x, rotationAxisRightModelLocal.normalized);
            }

            if (!lockXAxis)
            {
                finalRotation *= Quaternion.AngleAxis(rotateLeftRight / modelToRotate.localScale.x, rotationAxisUpModelLocal.normalized);
            }

            return finalRotation;
        }

        /// <summary>
        /// Composes up to three single-axis checks. The X limits measure the model's forward vector
        /// around the viewer up axis, and the Y limits measure its down vector around the viewer
        /// right axis. Both use float.MaxValue speed, so they clamp in one step. The third check
        /// measures roll around the viewer forward axis with limits 0 and 0, so any roll is pulled
        /// back at autoCorrectSpeed.
        /// </summary>
        private Quaternion GetCorrectionRotation()
        {
            var correctionRotation = Quaternion.identity;

            //check x-axis
            if (useAngleXLimits)
            {
                correctionRotation *= GetCorrectionRotation1Dim(new Vector3(0, 1, 0), new Vector3(0, 0, 1), angleLimitXMin, angleLimitXMax, float.MaxValue, false);
            }

            //check y-axis
            if (useAngleYLimits)
            {
                correctionRotation *= GetCorrectionRotation1Dim(new Vector3(1, 0, 0), new Vector3(0, -1, 0), angleLimitYMin, angleLimitYMax, float.MaxValue, false);
            }

            //autocorrect 3rd dimension (smooth)
            if (autoCorrect3RdDimension)
            {
                correctionRotation *= GetCorrectionRotation1Dim(new Vector3(0, 0, 1), new Vector3(0, -1, 0), 0, 0, autoCorrectSpeed, autoCorrectLinear);
            }

            return correctionRotation;
        }

        /// <summary>
        /// Projects the model's checkVector, in world space, onto the plane normal to the viewer's
        /// floorNormal using a double cross product. It then takes the signed angle to the viewer's
        /// checkVector and returns a rotation about floorNormal, in model-local space, that reduces
        /// any overshoot beyond the range.
        /// </summary>
        private Quaternion GetCorrectionRotation1Dim(Vector3 floorNormal, Vector3 checkVector, float minDeviation, float maxDeviation, float correctionSpeed, bool linearCorrection)
        {
            var viewerSystem2WorldMatrix = GetViewerSystem2WorldMatrix();

            var checkAxis = viewerSystem2WorldMatrix.MultiplyVector(checkVector);
            var upAxis = viewerSystem2WorldMatrix.MultiplyVector(floorNormal);

            var objectCheckDirectionWorld = GetModel2WorldMatrix().MultiplyVector(checkVector);

            var deviationNormal = Vector3.Cross(upAxis, objectCheckDirectionWorld);
            var deviationNormalOrth = Vector3.Cross(deviationNormal, upAxis);

            float angle = Vector3.Angle(deviationNormalOrth, checkAxis);
            // Makes the angle negative when the projected vector lies on the Cross(checkAxis,
            // upAxis) side, so the min and max limits apply to opposite sides.
            if (Vector3.Dot(Vector3.Cross(checkAxis, upAxis), deviationNormalOrth) > 0)
            {
                angle *= -1;
            }

            var res = Quaternion.identity;
            var correction = 0f;
            // Example: with an angle of 100 and a max of 90, the correction is 10. The
            // proportional step of -10·dt·speed is clamped below to -10°, so the rotation never
            // goes past the limit.
            if (angle < minDeviation)
            {
                correction = angle - minDeviation;
            }

            if (angle > maxDeviation)
            {
                correction = angle - maxDeviation;
            }

            if (correction < 0 || correction > 0)
            {
                var correctionRot = -correction * Time.deltaTime * correctionSpeed;
                if (linearCorrection)
                {
                    // Linear mode steps a fixed speed·dt degrees toward the range, whatever the
                    // deviation, and is still clamped to the deviation.
                    correctionRot = Mathf.Sign(-correction) * Time.deltaTime * correctionSpeed;
                }

                if (Mathf.Abs(correctionRot) > Mathf.Abs(correction))
                {
                    correctionRot = -correction;
                }

                res = Quaternion.AngleAxis(correctionRot, GetModel2WorldMatrix().inverse.MultiplyVector(upAxis));
            }

            return res;
        }

        public Transform ModelTransformInternal => transformDefaultRotation != null ? transformDefaultRotation : modelToRotate;

        /// <summary>
        /// Expects deltas that are already normalised, such as screen fractions from the driver
        /// components.
        /// </summary>
        public void Rotate(Vector2 xy)
        {
            xy *= sensitivity;

            ModelTransformInternal.localRotation *= ConvertRotation(xy.x, xy.y);
            lastRotation = xy;
        }

        public void ResetRotToStart()
        {
            // Removes the helper first, so the stored start rotation is written onto the model
            // itself.
            DisableOwnAxisHandling();
            ModelTransformInternal.localRotation = rotationStart;
        }

        public void SetCurrentRotationToAxis()
        {
            SetRotationAxis();
        }

        /// <summary>
        /// Discards the rotation accumulated on the helper by aligning it with the viewer again. It
        /// does nothing when there is no helper.
        /// </summary>
        public void ResetManualRotation()
        {
            if (transformDefaultRotation != null)
            {
                transformDefaultRotation.rotation = GetViewerRotationWorld();
            }
        }

        /// <summary>
        /// Removes any existing helper first, so only one ever exists. The new one sits at the
        /// model's local position with unit scale and the viewer's world rotation. Assigning
        /// transform.parent keeps the model's world rotation, so its local rotation becomes
        /// relative to the helper.
        /// </summary>
        public void SetRotationAxis()
        {
            DisableOwnAxisHandling();

            var gameObject = new GameObject("RotationDefaultState");
            gameObject.transform.parent = modelToRotate.parent;
            gameObject.transform.localPosition = modelToRotate.localPosition;
            gameObject.transform.localScale = Vector3.one;

            gameObject.transform.rotation = GetViewerRotationWorld();

            modelToRotate.parent = gameObject.transform;
            modelToRotate.localPosition = Vector3.zero;

            transformDefaultRotation = gameObject.transform;
        }

        /// <summary>
        /// Reparenting keeps the world rotation, so the rotation applied to the helper is baked
        /// into the model before the helper is destroyed.
        /// </summary>
        public void DisableOwnAxisHandling()
        {
            if (transformDefaultRotation != null)
            {
                modelToRotate.parent = transformDefaultRotation.parent;
                modelToRotate.localPosition = transformDefaultRotation.localPosition;
                Destroy(transformDefaultRotation.gameObject);
                transformDefaultRotation = null;
            }
        }

        public Quaternion RotationCurrentLocal
        {
            get { return ModelTransformInternal.localRotation; }
            set { ModelTransformInternal.localRotation = value; }
        }

        public Quaternion RotationCurrent
        {
            get { return ModelTransformInternal.rotation; }
            set { SetRotation(value); }
        }

        public void StartTouch()
        {
            isTouched = true;
        }

        public void StopTouch()
        {
            isTouched = false;
        }

        void SetRotation(Quaternion rotation)
        {
            ModelTransformInternal.rotation = rotation;
        }

        /// <summary>
        /// Swaps only the target. An existing helper remains ModelTransformInternal, and
        /// DisableOwnAxisHandling would later reparent the new pivot.
        /// </summary>
        public void SetRotationPivot(Transform pivot)
        {
            this.modelToRotate = pivot;
        }
    }
}
