using System;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// Fades (cull and/or glow) objects using a single plane.
    /// </summary>
    public class CullPlaneFader : ObjectFader
    {
        [SerializeField]
        private bool useTransform;

        [SerializeField]
        [HideInInspector]
        private Transform startTransform;

        [SerializeField]
        [HideInInspector]
        private Transform endTransform;

        /// <summary>
        /// The plane normal.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private Vector3 planeNormal = Vector3.up;

        private Vector3 startPosition;
        private Vector3 endPosition;
        private Vector3 planeOrigin;

        [HeaderAttribute("Live Preview (Standard shader only)")]
        [SerializeField]
        private bool enableLivePreview;

        [Range(0, 1)]
        [SerializeField]
        private float progress;

        private bool usingFadeMode;

        private static int? planeOriginPropertyId;

        private static int? planeNormalPropertyId;

        private static int PlaneOriginProperty
        {
            get
            {
                if (!planeOriginPropertyId.HasValue)
                {
                    planeOriginPropertyId = Shader.PropertyToID("_PlaneOrigin");
                }

                return planeOriginPropertyId.Value;
            }
        }

        private static int PlaneNormalProperty
        {
            get
            {
                if (!planeNormalPropertyId.HasValue)
                {
                    planeNormalPropertyId = Shader.PropertyToID("_PlaneNormal");
                }

                return planeNormalPropertyId.Value;
            }
        }

        /// <summary>
        /// Initialize the fade plane.
        /// </summary>
        protected override void Initialize()
        {
            ComputeStartEndPosition();

            planeOrigin = startPosition;

            foreach (var fadeBehaviour in ObjectFaderBehaviours)
            {
                InitializeObjectFaderBehaviour(fadeBehaviour);
            }
        }

        /// <summary>
        /// Initializes the object fader behaviour.
        /// </summary>
        /// <remarks>
        /// Called before every fade switch and executed once per bound FadeBehaviour object.
        /// </remarks>
        /// <param name="fadeBehaviour">Fade behaviour.</param>
        protected override void InitializeObjectFaderBehaviour(ObjectFaderBehaviour fadeBehaviour)
        {
            if (fadeBehaviour.ShaderSwitcher == null)
            {
                fadeBehaviour.ShaderSwitcher = new CullPlaneShaderSwitcher();
            }

            fadeBehaviour.Initialize(useSharedMaterial);
            UpdateMaterial(fadeBehaviour);
        }

        /// <summary>
        /// Lerps the fader.
        /// </summary>
        /// <param name="fadeValue">Fade value.</param>
        protected override void LerpFader(float fadeValue)
        {
            if (useTransform)
            {
                // yes there is a bit of overhead here,
                // no it doesn't really matter
                ComputeStartEndFromTransform();
            }

            planeOrigin = Vector3.Lerp(startPosition, endPosition, fadeValue);
        }

        /// <summary>
        /// Updates the FadeMaterials materials using the fader settings.
        /// </summary>
        /// <remarks>
        /// Called after variables are changed or animated in the editor at runtime.
        /// </remarks>
        /// <param name="faderBehaviour">Fade behaviour.</param>
        protected override void UpdateMaterial(ObjectFaderBehaviour faderBehaviour)
        {
            foreach (var material in faderBehaviour.FadeMaterials)
            {
                material.SetVector(PlaneOriginProperty, planeOrigin);
                material.SetVector(PlaneNormalProperty, planeNormal);
            }
        }

        /// <summary>
        /// Initializes start and end position from all object bounds.
        /// </summary>
        private void ComputeStartEndPosition()
        {
            if (useTransform)
            {
                ComputeStartEndFromTransform();
                return;
            }

            var meshRendererBounds = new NBounds();
            foreach (var item in objectsToFade)
            {
                if (null != item)
                {
                    meshRendererBounds.Encapsulate(item.CalculateBounds());
                }
            }

            if (meshRendererBounds.IsEmpty)
            {
                Log.Warn("ComputeStartEndPosition(): could not calculate bounds");
                endPosition = startPosition = Vector3.zero;
                return;
            }

            // Here we would usually do something fancy with the NBounds
            // to compute values for the plane normal.
            // That's not difficult, but there is one unsolved problem:
            // calculating the plane normal based on the
            // environment you step into is super hard.
            // Since we are not going to fix that anytime soon,
            // we leave the plane normal calculation by the developer.

            // normalize plane normal just to make sure
            planeNormal = planeNormal.normalized;

            // Beginning and end of fader is based on the 
            // ratios within the NBounds area.
            // Please keep in mind, that this is NOT...
            // ... the entire area of the objects to fade.
            startPosition = meshRendererBounds.center;
            endPosition = meshRendererBounds.center;

            for (int i = 0; i < 3; i++)
            {
                if (planeNormal[i] > 0)
                {
                    startPosition[i] = meshRendererBounds.min[i];
                    endPosition[i] = meshRendererBounds.max[i];
                }
                else if (planeNormal[i] < 0)
                {
                    startPosition[i] = meshRendererBounds.max[i];
                    endPosition[i] = meshRendererBounds.min[i];
                }
            }

            startPosition -= planeNormal * GlowSize;
            endPosition += planeNormal * GlowSize;
        }

        /// <summary>
        /// Initializes start, end position and normal from transform positions.
        /// </summary>
        private void ComputeStartEndFromTransform()
        {
            startPosition = startTransform.position;
            endPosition = endTransform.position;
            planeNormal = Vector3.Normalize(endPosition - startPosition);

            startPosition -= planeNormal * GlowSize;
            endPosition += planeNormal * GlowSize;
        }
    }
}
