/*
 * Renders one object through a second camera with a replacement shader for a plane-based fade.
 * Each frame OnPreCull copies the main camera's pose and projection and moves the object to
 * FadeLayer. OnPreRender then sets the shader and the plane, glow and background globals, and
 * OnPostRender restores the saved layer, so the three must run in that order on this camera.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Project
{
    public class RenderTest : MonoBehaviourWithLogger
    {
        [Inject]
        protected ITracker tracker;

        [SerializeField]
        private Shader shader;

        [SerializeField]
        private GameObject renderObject;

        [SerializeField]
        private Color glowColorStart;

        [SerializeField]
        private Color glowColorEnd;

        [SerializeField]
        private float glowEdgeSize;

        [SerializeField]
        private float glowPower;

        public Vector3 planeOrigin;

        private Camera renderCamera;
        /// <summary>
        /// The layer of the render object's root, saved in OnPreCull and reapplied to the whole
        /// hierarchy in OnPostRender.
        /// </summary>
        private int lastLayer;


        // Use this for initialization
        void Awake ()
        {
            IoCContainer.Instance.BuildUp(this);
            renderCamera = GetComponent<Camera>();
	    }

        void OnPreCull()
        {
            // Matching the main camera keeps this camera's output aligned with the main view.
            renderCamera.transform.position = Camera.main.transform.position;
            renderCamera.transform.rotation = Camera.main.transform.rotation;
            renderCamera.projectionMatrix = Camera.main.projectionMatrix;
            renderCamera.fieldOfView = Camera.main.fieldOfView;
            renderCamera.nearClipPlane = Camera.main.nearClipPlane;
            renderCamera.farClipPlane = Camera.main.farClipPlane;

            lastLayer = renderObject.layer;
            // The layer changes before culling, so this frame's culling already sees the object on
            // FadeLayer.
            renderObject.SetLayerRecursively(LayerMask.NameToLayer("FadeLayer"));
        }

        void OnPreRender()
        {
            // A null tag replaces the shader of every rendered object, not only tagged ones.
            renderCamera.SetReplacementShader(shader, null);

            Shader.SetGlobalVector("_PlaneOrigin", planeOrigin);
            Shader.SetGlobalVector("_PlaneNormal", Vector3.up);

            Shader.SetGlobalColor("_GlowColorStart", this.glowColorStart);
            Shader.SetGlobalColor("_GlowColorEnd", this.glowColorEnd);

            Shader.SetGlobalFloat("_GlowEdgeSize", this.glowEdgeSize);
            Shader.SetGlobalFloat("_GlowPower", this.glowPower);

            if (tracker != null)
            {
                Shader.SetGlobalTexture("_BackgroundTex", tracker.CameraFrameTexture);
                // Scale goes into xy and offset into zw, the layout Unity uses for _ST texture
                // vectors.
                Shader.SetGlobalVector("_BackgroundTex_ST", new Vector4(tracker.FrameScale.x, tracker.FrameScale.y, tracker.FrameOffset.x, tracker.FrameOffset.y));
            }
        }

        void OnPostRender()
        {
            renderObject.SetLayerRecursively(lastLayer);
        }
    }
}
