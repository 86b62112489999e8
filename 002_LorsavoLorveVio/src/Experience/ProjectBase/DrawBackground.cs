/*
 * Draws the tracker's camera frame as a full-screen background quad after its camera renders,
 * using immediate-mode GL and a material built from the assigned shader. Update copies the frame
 * texture, offset and scale from the injected tracker into that material. OnPostRender draws the
 * quad with texture coordinates that depend on screen orientation and, in landscape, on a zoom
 * rectangle. The zoomer is either set in the inspector or picked up through a MatchMaker callback
 * when a ScreenSpaceZoom appears; OnDestroy removes that subscription.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.ScreenSpaceZooming;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.ProjectBase
{
    [RequireComponent(typeof(Camera))]
    public class DrawBackground : MonoBehaviourWithLogger
    {
        /// <summary>
        /// Optional: when null, the whole frame is drawn. It is set from outside or by
        /// HandleScreenSpaceZoomAppeared.
        /// </summary>
        public ScreenSpaceZoom zoomer;
        Material backgroundMaterial;
        
        [SerializeField]
        private Shader shader;

        [Inject]
        protected ITracker tracker;
   
        
        private Camera backgroundCameraInternal;
        /// <summary>
        /// Lazily cached Camera component; RequireComponent guarantees that one exists.
        /// </summary>
        private Camera BackgroundCamera
        {
            get
            {
                if (backgroundCameraInternal == null)
                {
                    backgroundCameraInternal = this.GetComponent<Camera>();
                }
                
                return backgroundCameraInternal;
            }
        }

        private MatchMaker matchMaker;
       
        /// <summary>
        /// Editor-time check only, since Awake sets the clear flags to SolidColor at runtime.
        /// </summary>
        void OnValidate() 
        {
            if (this.BackgroundCamera.clearFlags == CameraClearFlags.Nothing)
            {
                Log.Error("Camera with DrawBackground script must have clearflags different to 'Nothing'. Current setting is: " + this.BackgroundCamera.clearFlags);
            }
        }

        private void HandleScreenSpaceZoomAppeared(object sender, MatchMakerArgs e)
        {
            this.zoomer = (ScreenSpaceZoom)e.Object;
        }

        void Awake()
        {
            // Fills the Inject-marked tracker field, which Update and OnPostRender dereference, so
            // this must run first.
            IoCContainer.Instance.BuildUp(this);
            backgroundMaterial = new Material(shader);
            this.BackgroundCamera.clearFlags = CameraClearFlags.SolidColor;
            
            // The MatchMaker is consulted only when no zoomer was assigned and the container can
            // resolve one.
            if (this.zoomer == null && IoCContainer.Instance.CanResolve<MatchMaker>())
            {
                matchMaker = IoCContainer.Instance.Resolve<MatchMaker>();
                if (matchMaker != null)
                {
                    matchMaker.AddModuleChecker<ScreenSpaceZoom>(HandleScreenSpaceZoomAppeared);
                }
            }
        }
   
        void OnDestroy()
        {
            if (matchMaker != null)
            {
                matchMaker.UnSubscribeFromObjectAddedEvent<ScreenSpaceZoom>(HandleScreenSpaceZoomAppeared);
                matchMaker = null;
            }
        }
       
        void Update()
        {
            // While the tracker is not initialized, the material keeps its previous texture and
            // OnPostRender draws nothing.
            if (this.tracker.TrackerStatus == TrackerStatus.NotInitialized)
            {
                return;
            }
            
            backgroundMaterial.mainTexture = this.tracker.CameraFrameTexture;
            backgroundMaterial.mainTextureOffset = this.tracker.FrameOffset;
            backgroundMaterial.mainTextureScale = this.tracker.FrameScale;
        }

        void OnPostRender()
        {
            // Skips rendering for any other camera.
            if (Camera.current != this.BackgroundCamera ||
                this.tracker.TrackerStatus == TrackerStatus.NotInitialized)
            {
                return;
            }
            
            if (this.BackgroundCamera.targetTexture != null) // necessary for correctly displaying in editor
            {
                this.BackgroundCamera.targetTexture.DiscardContents();
            }

            // Binds the material's first pass so the GL quads below are drawn with it, which is
            // why it must come before GL.Begin.
            backgroundMaterial.SetPass(0);
            GL.PushMatrix();
            // Sets an orthographic projection from 0 to 1 on both axes, so quads with corners
            // (0,0) to (1,1) cover the whole viewport.
            GL.LoadOrtho();

            // Uses the full texture by default. A zoom rect such as (0.25, 0.25, 0.5, 0.5) samples
            // the centre half of the frame, which then fills the screen at twice the size.
            Rect zoomRect = new Rect(0f, 0f, 1f, 1f);
            if (this.zoomer != null)
            {
                zoomRect = zoomer.ZoomRect;
            }
            
            switch (this.tracker.ScreenOrientation)
            {
                case ScreenOrientation.LandscapeLeft:
                    RenderQuadLandscapeLeft(zoomRect);
                    break;
                case ScreenOrientation.LandscapeRight:
                    RenderQuadLandscapeRight(zoomRect);
                    break;
                case ScreenOrientation.Portrait:
                    RenderQuadPortrait(zoomRect);
                    break;
                case ScreenOrientation.PortraitUpsideDown:
                    RenderQuadPortraitUpsideDown(zoomRect);
                    break;
                // Orientations without their own case are drawn as landscape left.
                default:
                    RenderQuadLandscapeLeft(zoomRect);
                    break;
            }
    
            GL.PopMatrix();
        }
        
        /// <summary>
        /// Corners go bottom-left, top-left, top-right, bottom-right, and each takes the matching
        /// corner of the zoom rect, so the frame appears unrotated.
        /// </summary>
        private void RenderQuadLandscapeLeft(Rect r)
        {
            GL.Begin (GL.QUADS);
            
            GL.TexCoord2(r.x, r.y);
            GL.Vertex3(0.0f, 0.0f, 0.0f);
            
            GL.TexCoord2(r.x, r.y + r.height);
            GL.Vertex3(0.0f, 1.0f, 0.0f);
            
            GL.TexCoord2(r.x + r.width, r.y + r.height);
            GL.Vertex3(1.0f, 1.0f, 0.0f);
            
            GL.TexCoord2(r.x + r.width, r.y);
            GL.Vertex3(1.0f, 0.0f, 0.0f);

            GL.End();
        }
        
        /// <summary>
        /// Same corners with the texture coordinates turned half way round, so the screen's
        /// bottom-left shows the rect's top-right corner.
        /// </summary>
        private void RenderQuadLandscapeRight(Rect r)
        {
            GL.Begin (GL.QUADS);
            
            GL.TexCoord2(r.x + r.width, r.y + r.height);
            GL.Vertex3(0.0f, 0.0f, 0.0f);
            
            GL.TexCoord2(r.x + r.width, r.y);
            GL.Vertex3(0.0f, 1.0f, 0.0f);
            
            GL.TexCoord2(r.x, r.y);
            GL.Vertex3(1.0f, 1.0f, 0.0f);
            
            GL.TexCoord2(r.x, r.y + r.height);
            GL.Vertex3(1.0f, 0.0f, 0.0f);
            
            GL.End();
        }
        
        /// <summary>
        /// Quarter-turn mapping over the whole texture: texture u falls from 1 to 0 going up the
        /// screen, and v rises from 0 to 1 going right.
        /// </summary>
        private void RenderQuadPortrait(Rect r)
        {
            GL.Begin (GL.QUADS);
            
            GL.TexCoord2(1.0f, 0.0f);
            GL.Vertex3(0.0f, 0.0f, 0.0f);
            
            GL.TexCoord2(0.0f, 0.0f);
            GL.Vertex3(0.0f, 1.0f, 0.0f);
            
            GL.TexCoord2(0.0f, 1.0f);
            GL.Vertex3(1.0f, 1.0f, 0.0f);
            
            GL.TexCoord2(1.0f, 1.0f);
            GL.Vertex3(1.0f, 0.0f, 0.0f);
            
            GL.End();
        }
        
        /// <summary>
        /// The opposite quarter turn: the bottom-left corner samples (0,1) and the top-right corner
        /// samples (1,0).
        /// </summary>
        private void RenderQuadPortraitUpsideDown(Rect r)
        {
            GL.Begin (GL.QUADS);
            
            GL.TexCoord2(0.0f, 1.0f);
            GL.Vertex3(0.0f, 0.0f, 0.0f);
            
            GL.TexCoord2(1.0f, 1.0f);
            GL.Vertex3(0.0f, 1.0f, 0.0f);
            
            GL.TexCoord2(1.0f, 0.0f);
            GL.Vertex3(1.0f, 1.0f, 0.0f);
            
            GL.TexCoord2(0.0f, 0.0f);
            GL.Vertex3(1.0f, 0.0f, 0.0f);
            
            GL.End();
        }
    }
}
