/*
 * Holds the event payload and the base behaviour shared by translation handles. Subclasses compute
 * a delta and call `OnTranslateEvent`, which moves `CoordinateTransform` and raises
 * `TranslateEvent`. `GetWorldPosition` turns a screen point into a plane hit point through the
 * chosen camera.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    public class TranslateEventArgs : EventArgs
    {
        public Vector3 DeltaTranslation { get; internal set; }
        public Vector3 WorldPosition { get; internal set; }
    }

    public class TranslateGizmo : GizmoBase
    {
        /// <summary>
        /// One args instance is reused for every event, so its values change on the next drag step.
        /// </summary>
        private TranslateEventArgs translateArgs;

        public event EventHandler<TranslateEventArgs> TranslateEvent;

        protected Camera cam;
        public void SetCamera(Camera cam)
        {
            this.cam = cam;
        }

        /// <summary>
        /// Reads only the x component of local scale, which assumes uniform scale.
        /// </summary>
        private float ScaleFactor
        {
            get { return CoordinateTransform.localScale.x;  }
        }

        protected void Awake()
        {
            base.Awake();
            translateArgs = new TranslateEventArgs();
            // Keeps a camera given through `SetCamera` before `Awake`, and otherwise falls back to
            // `Camera.main`.
            cam = cam != null ? cam : Camera.main;
        }

        protected virtual void OnTranslateEvent(Vector3 deltaPosition)
        {
            // The position is updated before the args are filled, so `WorldPosition` carries the
            // moved position.
            CoordinateTransform.position += deltaPosition;
            translateArgs.DeltaTranslation = deltaPosition;
            translateArgs.WorldPosition = CoordinateTransform.position;

            if (TranslateEvent != null)
                TranslateEvent(this, translateArgs);
        }

        protected Vector3 GetWorldPosition(Plane plane, Vector2 screenPosition)
        {
            float raycastEnter;
            Ray ray = cam.ScreenPointToRay(screenPosition);
            plane.Raycast(ray, out raycastEnter);
            // The hit point is multiplied by `ScaleFactor`. With scale 2, a hit at (1,0,0) returns
            // (2,0,0), so drag deltas grow with the object's scale.
            return (ray.GetPoint(raycastEnter) * ScaleFactor);
        }
    }
}
