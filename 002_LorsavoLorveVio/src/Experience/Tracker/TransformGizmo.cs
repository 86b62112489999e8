/*
 * Groups the translate, rotate and scale gizmo roots that move, turn and resize `originTransform`,
 * and re-raises their handles' events as its own events with itself as sender. `Awake` collects
 * the handle components under each root, including inactive ones, points each at
 * `originTransform`, hooks its drag events, and then selects local coordinates. Any handle's begin
 * or end drag becomes `TransformBeginEvent` or `TransformEndEvent`. Scale deltas are added to
 * `originTransform` here before forwarding, while translate handles move it themselves.
 * `SetSnapDistance` and `SetSensitivity` iterate the arrays filled in `Awake`, so they need
 * `Awake` to have run.
 */
using UnityEngine;
using System;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    /// <summary>
    /// Simply provides access to transform gizmo for controlling position and orientation of an object.
    /// </summary>
    public class TransformGizmo : MonoBehaviourWithLogger
    {
        [SerializeField]
        private GameObject translateGizmo;
        [SerializeField]
        private GameObject rotateGizmo;
        [SerializeField]
        private GameObject scaleGizmo;

        [SerializeField]
        private Transform originTransform;

        /// <summary>
        /// Current frame choice. `Awake` sets it to `CoordRef.Local`, and `SetCoordinateSystem`
        /// changes it.
        /// </summary>
        private CoordRef coordinateSystem;
        /// <summary>
        /// Filled in `Awake` from children of the translate root, including inactive ones. Null
        /// before then.
        /// </summary>
        private TranslateGizmo[] translateGizmos;
        private RotateGizmo[] rotateGizmos;
        private ScaleGizmo[] scaleGizmos;

        public event EventHandler<TranslateEventArgs> TranslateEvent;
        public event EventHandler<RotateEventArgs> RotateEvent;
        public event EventHandler<ScaleEventArgs> ScaleEvent;

        public event EventHandler TransformBeginEvent;
        public event EventHandler TransformEndEvent;

        public void EnableTranslateGizmo(bool isEnable)
        {
            translateGizmo.SetActive(isEnable);
        }

        public void EnableRotateGizmo(bool isEnable)
        {
            rotateGizmo.SetActive(isEnable);
        }

        public void EnableScaleGizmo(bool isEnable)
        {
            scaleGizmo.SetActive(isEnable);
        }

        public bool IsTranslateGizmoEnabled
        {
            get { return translateGizmo.activeSelf; }
        }

        public bool IsRotateGizmoEnabled
        {
            get { return rotateGizmo.activeSelf; }
        }

        public bool IsScaleGizmoEnabled
        {
            get { return scaleGizmo.activeSelf; }
        }

        /// <summary>
        /// True only for `CoordRef.World`. Any other value counts as local.
        /// </summary>
        public bool IsGlobalCoordinateSystem
        {
            get { return coordinateSystem == CoordRef.World; }
        }

        public void SetCoordinateSystem(CoordRef coordinateSystem)
        {
            Log.Debug("SetGlobalCoordinateSystem: " + coordinateSystem);

            this.coordinateSystem = coordinateSystem;

            if (IsGlobalCoordinateSystem)
            {
                // The inverse is taken from `originTransform`'s rotation at the moment of this
                // call. `SetRotation` does not call this method, so the gizmo roots keep the old
                // value after it.
                Quaternion reverseRotation = Quaternion.Inverse(originTransform.rotation);

                translateGizmo.transform.rotation = reverseRotation;
                rotateGizmo.transform.rotation = reverseRotation;
                scaleGizmo.transform.rotation = reverseRotation;
            }
            else
            {
                // Local mode gives the roots identity world rotation.
                translateGizmo.transform.rotation = Quaternion.identity;
                rotateGizmo.transform.rotation = Quaternion.identity;
                scaleGizmo.transform.rotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// One value per handle kind applies to every handle of that kind. In the translate handles
        /// a snap distance of 0 turns snapping off.
        /// </summary>
        public void SetSnapDistance(float translate, float rotate, float scale)
        {
            foreach (TranslateGizmo gizmo in translateGizmos)
                gizmo.SnapDistance = translate;

            foreach (RotateGizmo gizmo in rotateGizmos)
                gizmo.SnapDistance = rotate;

            foreach (ScaleGizmo gizmo in scaleGizmos)
                gizmo.SnapDistance = scale;
        }

        /// <summary>
        /// In the translate handles each drag delta is multiplied by this value, so 2 doubles and
        /// 0.5 halves the movement.
        /// </summary>
        public void SetSensitivity(float translate, float rotate, float scale)
        {
            foreach (TranslateGizmo gizmo in translateGizmos)
                gizmo.Sensitivity = translate;

            foreach (RotateGizmo gizmo in rotateGizmos)
                gizmo.Sensitivity = rotate;

            foreach (ScaleGizmo gizmo in scaleGizmos)
                gizmo.Sensitivity = scale;
        }

        public void SetPosition(Vector3 position)
        {
            originTransform.position = position;
        }

        public void SetRotation(Quaternion rotation)
        {
            originTransform.transform.rotation = rotation;
        }

        public void SetScale(float scale)
        {
            // Uniform scale only. Translate handles multiply plane hit points by `localScale.x`,
            // so this also changes how far a drag moves.
            originTransform.transform.localScale = new Vector3(scale, scale, scale);
        }

        private void Awake()
        {
            // Passing `true` includes inactive children, so handles under a currently hidden root
            // are wired too.
            translateGizmos = translateGizmo.GetComponentsInChildren<TranslateGizmo>(true);
            foreach (TranslateGizmo gizmo in translateGizmos)
            {
                gizmo.CoordinateTransform = originTransform;
                gizmo.TranslateEvent += HandleTranslateEvent;
                gizmo.BeginDragEvent += HandleBeginDragEvent;
                gizmo.EndDragEvent += HandleEndDragEvent;
            }

            rotateGizmos = rotateGizmo.GetComponentsInChildren<RotateGizmo>(true);
            foreach (RotateGizmo gizmo in rotateGizmos)
            {
                gizmo.CoordinateTransform = originTransform;
                gizmo.RotateEvent += HandleRotateEvent;
                gizmo.BeginDragEvent += HandleBeginDragEvent;
                gizmo.EndDragEvent += HandleEndDragEvent;
            }

            scaleGizmos = scaleGizmo.GetComponentsInChildren<ScaleGizmo>(true);
            foreach (ScaleGizmo gizmo in scaleGizmos)
            {
                gizmo.CoordinateTransform = originTransform;
                gizmo.ScaleEvent += HandleScaleEvent;
                gizmo.BeginDragEvent += HandleBeginDragEvent;
                gizmo.EndDragEvent += HandleEndDragEvent;
            }

            // Applies the local frame once, so the roots start with identity rotation.
            SetCoordinateSystem(CoordRef.Local);
        }

        /// <summary>
        /// Removes the translate, rotate and scale forwarding handlers that `Awake` added.
        /// </summary>
        private void OnDestroy()
        {
            foreach (TranslateGizmo gizmo in translateGizmos)
                gizmo.TranslateEvent -= HandleTranslateEvent;

            foreach (RotateGizmo gizmo in rotateGizmos)
                gizmo.RotateEvent -= HandleRotateEvent;

            foreach (ScaleGizmo gizmo in scaleGizmos)
                gizmo.ScaleEvent -= HandleScaleEvent;
        }

        private void HandleTranslateEvent(object sender, TranslateEventArgs eventArgs)
        {
            OnTranslateEvent(eventArgs);
        }

        private void HandleRotateEvent(object sender, RotateEventArgs eventArgs)
        {
            OnRotateEvent(eventArgs);
        }

        /// <summary>
        /// Adds the delta to the current scale, then writes the result back into the args before
        /// forwarding. For example, scale (1,1,1) and delta (0.2,0.2,0.2) give (1.2,1.2,1.2), and
        /// that is the `WorldScale` subscribers see.
        /// </summary>
        private void HandleScaleEvent(object sender, ScaleEventArgs eventArgs)
        {
            originTransform.localScale += eventArgs.DeltaScale;
            eventArgs.WorldScale = originTransform.localScale;
            OnScaleEvent(eventArgs);
        }

        /// <summary>
        /// Shared by handles of all three kinds.
        /// </summary>
        private void HandleBeginDragEvent(object sender, EventArgs eventArgs)
        {
            OnTransformBeginEvent();
        }

        private void HandleEndDragEvent(object sender, EventArgs eventArgs)
        {
            OnTransformEndEvent();
        }

        /// <summary>
        /// With no subscribers nothing is raised. The same args object the handle sent is passed
        /// on.
        /// </summary>
        private void OnTranslateEvent(TranslateEventArgs eventArgs)
        {
            if (TranslateEvent != null)
                TranslateEvent(this, eventArgs);
        }

        private void OnRotateEvent(RotateEventArgs eventArgs)
        {
            if (RotateEvent != null)
                RotateEvent(this, eventArgs);
        }

        private void OnScaleEvent(ScaleEventArgs eventArgs)
        {
            if (ScaleEvent != null)
                ScaleEvent(this, eventArgs);
        }

        private void OnTransformBeginEvent()
        {
            if (TransformBeginEvent != null)
                TransformBeginEvent(this, EventArgs.Empty);
        }

        private void OnTransformEndEvent()
        {
            if (TransformEndEvent != null)
                TransformEndEvent(this, EventArgs.Empty);
        }
    }
}
