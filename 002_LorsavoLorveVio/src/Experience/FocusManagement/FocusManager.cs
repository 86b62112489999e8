/*
 * Moves the camera between a stored home pose and focus points. Focus records the previous point,
 * snapshots the camera's current pose as the start, and runs the first step at once. Unity's
 * Update then calls UpdateTransition each frame until progress reaches 1. Each step blends from
 * the start pose toward the point's transform, or toward the home pose when the point is null.
 */
using Lorsavo.LorveVio.Core;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.FocusManagement
{
    /// <summary>
    /// Moves the focus camera to a focus point, or back to where it started when unfocused, over the
    /// transition time. A transition raises EventTransitionStarted and the state Transitioning, then
    /// EventTransitionUpdate each frame with its progress from 0 to 1, then the state Active and
    /// EventTransitionFinished.
    /// </summary>
    public class FocusManager : Module
    {
        public enum TransitionState
        {
            Active,
            Transitioning
        }

        public delegate void TransitionEventHandler(object sender);

        public delegate void TransitionUpdateEventHandler(object sender, float transitionPercentage);

        public delegate void TransitionStateEventHandler(object sender, TransitionState transitionState);

        public event TransitionEventHandler EventTransitionStarted;

        public event TransitionEventHandler EventTransitionFinished;

        public event TransitionUpdateEventHandler EventTransitionUpdate;

        public event TransitionStateEventHandler EventTransitionStateChanged;

        [SerializeField]
        private Camera focusCamera;

        [SerializeField]
        private float transitionTime = 1f;

        /// <summary>
        /// The point being moved to, or null when heading home; lastFocusPoint holds the point it
        /// replaced.
        /// </summary>
        private FocusPoint currentFocusPoint;

        private FocusPoint lastFocusPoint;

        private TransitionState transitionState = TransitionState.Active;

        private float transitionStartTime;

        /// <summary>
        /// Home pose, captured once in ModuleAwake; if no camera exists then, it keeps its default
        /// values.
        /// </summary>
        private Vector3 homePosition;

        private Quaternion homeRotation;

        /// <summary>
        /// Pose of the camera when the latest Focus call began, so refocusing mid-transition starts
        /// from where the camera is.
        /// </summary>
        private Vector3 startPosition;

        private Quaternion startRotation;

        /// <summary>
        /// The camera moved to the focus points (the main camera if none is set).
        /// </summary>
        public Camera FocusCamera
        {
            get { return focusCamera; }
        }

        public override void ModuleAwake()
        {
            if (focusCamera == null)
            {
                focusCamera = Camera.main;
            }

            if (focusCamera != null)
            {
                homePosition = focusCamera.transform.position;
                homeRotation = focusCamera.transform.rotation;
            }
        }

        /// <summary>
        /// Returns the same serialized time for every point; the argument is not read.
        /// </summary>
        public float GetFocusTransitionTime(FocusPoint focusPoint)
        {
            return transitionTime;
        }

        public FocusPoint GetCurrentFocusPointReference()
        {
            return currentFocusPoint;
        }

        public FocusPoint GetLastFocusPointReference()
        {
            return lastFocusPoint;
        }

        public TransitionState GetTransitionState()
        {
            return transitionState;
        }

        public void Focus(FocusPoint focusPoint)
        {
            // Calling Focus again with the current point still records it as the last point and
            // restarts the transition.
            lastFocusPoint = currentFocusPoint;
            currentFocusPoint = focusPoint;

            if (focusCamera != null)
            {
                startPosition = focusCamera.transform.position;
                startRotation = focusCamera.transform.rotation;
            }

            transitionStartTime = Time.time;
            transitionState = TransitionState.Transitioning;

            if (EventTransitionStarted != null)
            {
                EventTransitionStarted(this);
            }

            if (EventTransitionStateChanged != null)
            {
                EventTransitionStateChanged(this, transitionState);
            }

            // Running one step here means a transition time of zero or less finishes inside this
            // call, raising both state changes and the finish event before Focus returns.
            UpdateTransition();
        }

        public void UnFocus()
        {
            Focus(null);
        }

        private void Update()
        {
            // Steps only while transitioning, so the camera is left alone once a transition ends.
            if (transitionState == TransitionState.Transitioning)
            {
                UpdateTransition();
            }
        }

        private void UpdateTransition()
        {
            // Progress is elapsed time over transition time, clamped to 0..1. With 1 second and
            // 0.25 seconds elapsed, the camera sits a quarter of the way; a non-positive time
            // jumps straight to 1.
            float percentage = GetFocusTransitionTime(currentFocusPoint) > 0f
                ? Mathf.Clamp01((Time.time - transitionStartTime) / GetFocusTransitionTime(currentFocusPoint))
                : 1f;

            if (focusCamera != null)
            {
                Vector3 endPosition = currentFocusPoint != null ? currentFocusPoint.transform.position : homePosition;
                Quaternion endRotation = currentFocusPoint != null ? currentFocusPoint.transform.rotation : homeRotation;
                focusCamera.transform.position = Vector3.Lerp(startPosition, endPosition, percentage);
                focusCamera.transform.rotation = Quaternion.Lerp(startRotation, endRotation, percentage);
            }

            if (EventTransitionUpdate != null)
            {
                EventTransitionUpdate(this, percentage);
            }

            // The final step still sends an update of 1 before the state returns to Active.
            if (percentage >= 1f)
            {
                transitionState = TransitionState.Active;

                if (EventTransitionStateChanged != null)
                {
                    EventTransitionStateChanged(this, transitionState);
                }

                if (EventTransitionFinished != null)
                {
                    EventTransitionFinished(this);
                }
            }
        }
    }
}
