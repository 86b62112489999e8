/*
 * The common part of a layer on the layer stack. InitializeLayer binds it to the stack and to its
 * behaviour (the layer's game object with its cameras) and disables it. The Unity layers of its
 * cameras are set up the first time it is enabled and given back by ReleaseLayer. The stack calls
 * the fade members, which raise the matching events.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Logger;
using UnityEngine;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;

namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    /// <summary>
    /// A subclass supplies the transition through SetupTransition and picks its Unity layers in
    /// SetupUnityLayers(), usually by calling the protected overload once for each camera.
    /// </summary>
    public abstract class MLLayerBase : IMLLayer
    {
        protected MLLayerStack layerStack;
        protected MLLayerBaseBehaviour baseBehaviour;
        protected IMLLayerTransition transition;

        /// <summary>
        /// These are the Unity layers this layer has claimed since it was last released;
        /// ReleaseLayer hands them back to the stack.
        /// </summary>
        private readonly List<int> unityLayers = new List<int>();
        /// <summary>
        /// This flag makes SetupUnityLayers run only on the first EnableLayer(true) after
        /// initialization or after ReleaseLayer.
        /// </summary>
        private bool unityLayersSetup;
        private ILogger log;

        public event EventHandler<MLLayerStack.LayerStackArgs> FadeInStartEvent;
        public event EventHandler<MLLayerStack.LayerStackArgs> FadingInEvent;
        public event EventHandler<MLLayerStack.LayerStackArgs> FadeInEndEvent;
        public event EventHandler<MLLayerStack.LayerStackArgs> FadeOutStartEvent;
        public event EventHandler<MLLayerStack.LayerStackArgs> FadingOutEvent;
        public event EventHandler<MLLayerStack.LayerStackArgs> FadeOutNoReturnEvent;
        public event EventHandler<MLLayerStack.LayerStackArgs> FadeOutEndEvent;

        protected ILogger Log
        {
            // The logger is created on first use and then reused.
            get { return log ?? (log = LoggerFactory.GetLogger(GetType())); }
        }

        public List<Camera> Cameras
        {
            // Each read searches the hierarchy again and builds a new list that includes cameras
            // on inactive children, so callers copy it into a local once, as FirstCamera and
            // LastCamera do.
            get { return new List<Camera>(baseBehaviour.GetComponentsInChildren<Camera>(true)); }
        }

        public Camera FirstCamera
        {
            // Returns null when the layer has no camera.
            get { var cameras = Cameras; return cameras.Count > 0 ? cameras[0] : null; }
        }

        public Camera LastCamera
        {
            get { var cameras = Cameras; return cameras.Count > 0 ? cameras[cameras.Count - 1] : null; }
        }

        public int MaxCameraDepth
        {
            get
            {
                // The value starts at 0, so a layer without cameras, or with only negative depths,
                // reports 0; fractional depths are truncated, so 2.7 counts as 2.
                int depth = 0;
                foreach (Camera camera in Cameras)
                {
                    depth = Mathf.Max(depth, (int)camera.depth);
                }
                return depth;
            }
        }

        public IMLLayerTransition Transition
        {
            get { return transition; }
        }

        public GameObject LayerGameObject
        {
            get { return baseBehaviour.gameObject; }
        }

        public virtual void InitializeLayer(MLLayerStack layerStack, MLLayerBaseBehaviour baseBehaviour)
        {
            this.layerStack = layerStack;
            this.baseBehaviour = baseBehaviour;
            // The layer starts hidden; because enable is false here, no Unity layers are claimed
            // yet.
            EnableLayer(false);
            transition = SetupTransition();
        }

        protected abstract IMLLayerTransition SetupTransition();

        protected abstract void SetupUnityLayers();

        /// <summary>
        /// The culling mask is set to this one layer only, so layer 9 gives mask 512; the layer is
        /// recorded so that ReleaseLayer can return it.
        /// </summary>
        protected void SetupUnityLayers(Camera camera, GameObject gameObject, int layer, bool recursive)
        {
            unityLayers.Add(layer);
            camera.cullingMask = 1 << layer;
            SetLayer(gameObject.transform, layer, recursive);
        }

        private static void SetLayer(Transform transform, int layer, bool recursive)
        {
            transform.gameObject.layer = layer;
            if (recursive)
            {
                // Iterating a Transform visits its direct children, and the recursion walks the
                // whole subtree.
                foreach (Transform child in transform)
                {
                    SetLayer(child, layer, true);
                }
            }
        }

        /// <summary>
        /// Gives the Unity layers back to the stack; the layer sets them up again when next enabled.
        /// </summary>
        public void ReleaseLayer()
        {
            // The stack ignores numbers outside its range and numbers it already holds as free.
            layerStack.ReleaseUnityLayers(unityLayers.ToArray());
            unityLayers.Clear();
            // The next EnableLayer(true) sets the Unity layers up again.
            unityLayersSetup = false;
        }

        public void EnableLayer(bool enable)
        {
            if (enable && !unityLayersSetup)
            {
                unityLayersSetup = true;
                SetupUnityLayers();
            }
            baseBehaviour.gameObject.SetActive(enable);
        }

        public void SetCameraDepth(int depth)
        {
            foreach (Camera camera in Cameras)
            {
                // Cameras get consecutive depths in hierarchy order, so a start of 5 with three
                // cameras gives 5, 6 and 7; MaxCameraDepth then returns 7.
                camera.depth = depth++;
            }
        }

        /// <summary>
        /// The base layer has no background and ignores this call.
        /// </summary>
        public virtual void SetBackground(Texture background, float alpha, Color color)
        {
        }

        public void EnableRendering()
        {
            // The object is activated first because cameras on an inactive object do not render.
            baseBehaviour.gameObject.SetActive(true);
            foreach (Camera camera in Cameras)
            {
                camera.enabled = true;
            }
        }

        /// <summary>
        /// With the default cameraOnly, the game object stays active and only its cameras stop
        /// rendering.
        /// </summary>
        public void DisableRendering(bool cameraOnly = true)
        {
            foreach (Camera camera in Cameras)
            {
                camera.enabled = false;
            }
            if (!cameraOnly)
            {
                baseBehaviour.gameObject.SetActive(false);
            }
        }

        public void ResetCameras()
        {
            foreach (Camera camera in Cameras)
            {
                // This returns each camera to the projection given by its own settings, discarding
                // any projectionMatrix assigned directly to it.
                camera.ResetProjectionMatrix();
            }
        }

        /// <summary>
        /// The fixed values run from 0 at fade-in start to 1 at its end; fade-out runs the other
        /// way from 1 to 0, with 0.5 at the point of no return.
        /// </summary>
        public virtual void OnFadeInStart() { Raise(FadeInStartEvent, 0f); }

        public virtual void OnFadingIn(float value) { Raise(FadingInEvent, value); }

        public virtual void OnFadeInEnd() { Raise(FadeInEndEvent, 1f); }

        public virtual void OnFadeOutStart() { Raise(FadeOutStartEvent, 1f); }

        public virtual void OnFadingOut(float value) { Raise(FadingOutEvent, value); }

        public virtual void OnFadeOutNoReturn() { Raise(FadeOutNoReturnEvent, 0.5f); }

        public virtual void OnFadeOutEnd() { Raise(FadeOutEndEvent, 0f); }

        /// <summary>
        /// A null handler means the event has no subscribers, so nothing is raised.
        /// </summary>
        private void Raise(EventHandler<MLLayerStack.LayerStackArgs> handler, float value)
        {
            if (handler != null)
            {
                handler(this, new MLLayerStack.LayerStackArgs { value = value });
            }
        }
    }
}
