/*
 * Fades objects with a sphere centred on sphereTransform whose radius grows from zero to
 * sphereRadius as the fade value goes from 0 to 1. LerpFader stores the current radius in
 * sphereDistance, and UpdateMaterial writes it with the transform's live position into each fade
 * material of a behaviour. In the editor, OnDrawGizmosSelected gives a preview driven by the
 * progress slider, switching the shared materials under objectsToFade into or out of sphere mode
 * and writing glow and sphere values into them directly.
 */
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// Fades (cull and/or glow) objects using a spherical boundary. 
    /// <para/> Sphere origin is defined by the culling sphere transform.
    /// </summary>
    public class CullSphereFader : ObjectFader
    {
        /// <summary>
        /// The culling sphere transform.
        /// </summary>
        [SerializeField]
        private Transform sphereTransform;

        /// <summary>
        /// The sphere radius.
        /// </summary>
        [SerializeField]
        private float sphereRadius;

        /// <summary>
        /// The current sphere distance.
        /// </summary>
        private float sphereDistance;

        /// <summary>
        /// When off, the gizmo pass returns the materials to FaderMode.Off once and draws nothing.
        /// </summary>
        [HeaderAttribute("Live Preview (Standard shader only)")]
        [SerializeField]
        private bool enableLivePreview;

        /// <summary>
        /// Fraction of sphereRadius shown in the editor preview; LerpFader does not read it.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        private float progress;

        /// <summary>
        /// Records whether the preview last switched materials to sphere mode, so the switch runs
        /// only when the preview is toggled, not on every gizmo draw.
        /// </summary>
        private bool usingFadeMode;

        private static int? sphereOriginPropertyId;

        private static int? sphereRadiusPropertyId;

        private static int SphereOriginProperty
        {
            get
            {
                if (!sphereOriginPropertyId.HasValue)
                {
                    sphereOriginPropertyId = Shader.PropertyToID("_SphereOrigin");
                }

                return sphereOriginPropertyId.Value;
            }
        }

        private static int SphereRadiusProperty
        {
            get
            {
                if (!sphereRadiusPropertyId.HasValue)
                {
                    sphereRadiusPropertyId = Shader.PropertyToID("_SphereRadius");
                }

                return sphereRadiusPropertyId.Value;
            }
        }

        protected override void Initialize()
        {
            // sphereDistance is still 0 unless LerpFader has run, so this first UpdateMaterial
            // sends radius 0.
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
            // A switcher that is already assigned is kept; only a missing one gets the sphere
            // switcher.
            if (fadeBehaviour.ShaderSwitcher == null)
            {
                fadeBehaviour.ShaderSwitcher = new CullSphereShaderSwitcher();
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
            // Linear from 0 to the full radius: sphereRadius 4 with fadeValue 0.25 gives 1.
            sphereDistance = Mathf.Lerp(0, this.sphereRadius, fadeValue);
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
                // The origin is read on each call, so moving the transform shows at the next
                // update even without a new fade value; sphereTransform must be assigned.
                material.SetVector(SphereOriginProperty, sphereTransform.position);
                material.SetFloat(SphereRadiusProperty, sphereDistance);
            }
        }

        /// <summary>
        /// Edits sharedMaterials, so every renderer using those materials sees the preview values,
        /// not only objectsToFade.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (!enableLivePreview)
            {
                // Runs once after the preview is turned off, restoring FaderMode.Off on each
                // shared material under objectsToFade.
                if (usingFadeMode)
                {
                    usingFadeMode = false;
                    foreach (var obj in objectsToFade)
                    {
                        if (null != obj)
                        {
                            var meshRenderers = obj.GetComponentsInChildren<Renderer>();
                            foreach (var meshRenderer in meshRenderers)
                            {
                                if (null != meshRenderer)
                                {
                                    foreach (var material in meshRenderer.sharedMaterials)
                                    {
                                        material.SetupMaterialWithFaderMode(FaderMode.Off);
                                    }
                                }
                            }
                        }
                    }
                }
                return;
            }

            // The first draw with the preview on switches the same shared materials to sphere
            // mode.
            if (!usingFadeMode)
            {
                usingFadeMode = true;
                foreach (var obj in objectsToFade)
                {
                    if (null != obj)
                    {
                        var meshRenderers = obj.GetComponentsInChildren<Renderer>();
                        foreach (var meshRenderer in meshRenderers)
                        {
                            if (null != meshRenderer)
                            {
                                foreach (var material in meshRenderer.sharedMaterials)
                                {
                                    material.SetupMaterialWithFaderMode(FaderMode.Sphere);
                                }
                            }
                        }
                    }
                }
            }

            // draw sphere fader with transparency
            Gizmos.color = new Color(0, 1, 0, 0.1f);
            // The faint sphere shows the full radius, the brighter one the progress radius;
            // progress 0.5 with radius 4 draws radius 2.
            Gizmos.DrawSphere(sphereTransform.position, sphereRadius);

            Gizmos.color = new Color(0, 1, 0, 0.2f);
            var sphereDis = Mathf.Lerp(0, sphereRadius, progress);
            Gizmos.DrawSphere(sphereTransform.position, sphereDis);

            foreach (var obj in objectsToFade)
            {
                if (null != obj)
                {
                    var meshRenderers = obj.GetComponentsInChildren<Renderer>();
                    foreach (var meshRenderer in meshRenderers)
                    {
                        if (null != meshRenderer)
                        {
                            foreach (var mat in meshRenderer.sharedMaterials)
                            {
                                // Writes glow settings and the sphere values by name, using the
                                // progress radius instead of sphereDistance; invert culling is
                                // sent as -1, normal culling as 1.
                                mat.SetFloat(GlowPowerProperty, GlowPower);
                                mat.SetFloat(GlowSizeProperty, GlowSize);
                                mat.SetFloat(InvertCullingProperty, IsInvertCulling ? -1 : 1);
                                mat.SetColor(GlowColorProperty, GlowColor);
                                mat.SetVector("_SphereOrigin", sphereTransform.position);
                                mat.SetFloat("_SphereRadius", sphereDis);
                            }
                        }
                    }
                }
            }
        }
    }
}
