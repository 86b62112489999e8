using UnityEngine;

using Lorsavo.LorveVio.Core.MLLayerStack;

namespace Lorsavo.LorveVio.MLC {
    /// <summary>
    /// Holds the Inspector-assigned references a scene layer needs and exposes them read-only.
    /// These are the cameras for the background, virtual objects, action points, toon depth and
    /// toon objects; their matching content roots; the projection transition; the camera zoom
    /// behaviour; the depth shader; and the action-point template. Nothing here validates or
    /// creates these objects, so any field left unassigned reads as null through its property.
    /// </summary>
    public class SceneBehaviour : MLLayerBaseBehaviour {
        [SerializeField]
        private Camera backgroundCamera;
        [SerializeField]
        private Camera virtualObjectsCamera;
        [SerializeField]
        private Camera actionPointsCamera;
        [SerializeField]
        private Camera toonDepthCamera;
        [SerializeField]
        private Camera toonObjectsCamera;

        /// <summary>
        /// Each content root pairs with the camera group of the same name.
        /// </summary>
        [SerializeField]
        private Transform backgroundContent;
        [SerializeField]
        private Transform virtualObjectsContent;
        [SerializeField]
        private Transform actionPointsContent;
        [SerializeField]
        private Transform toonObjectsContent;

        /// <summary>
        /// The transition and zoom components are referenced directly rather than looked up at
        /// runtime, so they must be wired in the prefab or scene.
        /// </summary>
        [SerializeField]
        private ProjectionTransition transition;
        [SerializeField]
        private CameraZoomBehaviour cameraZoomBehaviour;

        /// <summary>
        /// The shader and template are handed out as assets; this class never instantiates them
        /// itself.
        /// </summary>
        [SerializeField]
        private Shader depthShader;
        [SerializeField]
        private GameObject actionPointTemplate;

        /// <summary>
        /// Properties only return the serialized fields, so values change only through
        /// serialization, never through code.
        /// </summary>
        public Camera BackgroundCamera {
            get {
                return backgroundCamera;
            }
        }

        public Camera VirtualObjectsCamera {
            get {
                return virtualObjectsCamera;
            }
        }
        public Camera ActionPointsCamera {
            get {
                return actionPointsCamera;
            }
        }

        public Camera ToonDepthCamera {
            get {
                return toonDepthCamera;
            }
        }

        public Camera ToonObjectsCamera {
            get {
                return toonObjectsCamera;
            }
        }

        public Transform BackgroundContent {
            get {
                return backgroundContent;
            }
        }

        public Transform VirtualObjectsContent {
            get {
                return virtualObjectsContent;
            }
        }

        public Transform ActionPointsContent {
            get {
                return actionPointsContent;
            }
        }

        public Transform ToonObjectsContent {
            get {
                return toonObjectsContent;
            }
        }

        public ProjectionTransition Transition {
            get {
                return transition;
            }
        }

        public CameraZoomBehaviour CameraZoomBehaviour {
            get {
                return cameraZoomBehaviour;
            }
        }

        public Shader DepthShader {
            get {
                return depthShader;
            }
        }

        /// <summary>
        /// Exposed under the name TemplateActionPoint, unlike its field.
        /// </summary>
        public GameObject TemplateActionPoint {
            get { return actionPointTemplate;  }
        }
    }
}
