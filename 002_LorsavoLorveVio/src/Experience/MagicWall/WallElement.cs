/*
 * Turns a cube-shaped wall tile so one face points toward the viewer, either on request through
 * the public RotateTo methods or in step with focus transitions. Awake measures the cube's
 * renderer, builds a table of six face poses, places the face objects on them and registers for a
 * FocusManager with the match maker. Focus events then drive three steps: Started picks the target
 * rotation and toggles content, Update interpolates toward it, and Finished snaps to it. Disabling
 * returns the tile to its back face with content hidden.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.FocusManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Lorsavo.LorveVio.Experience.MagicWall
{
    public class WallElement : MonoBehaviourWithLogger
    {
        [Inject]
        protected MatchMaker matchMaker;

        [SerializeField]
        private Transform cubeTransform;
        [SerializeField]
        private FocusPoint focusPoint;
        [SerializeField]
        private GameObject contentObject;
        /// <summary>
        /// Optional; each use checks it for null.
        /// </summary>
        [SerializeField]
        private GameObject iconObject;

        /// <summary>
        /// Placed on the matching face pose by InitializeFaces; any left unassigned is skipped. No
        /// object is placed on the back face.
        /// </summary>
        [SerializeField]
        private GameObject frontObject;
        [SerializeField]
        private GameObject leftObject;
        [SerializeField]
        private GameObject rightObject;
        [SerializeField]
        private GameObject bottomObject;
        [SerializeField]
        private GameObject topObject;

        /// <summary>
        /// Maps normalized time 0..1 to the interpolation factor used by RotateCubeAsync.
        /// </summary>
        [SerializeField]
        private AnimationCurve easingCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
        [SerializeField]
        private float duration;

        private MagicWallCtrl magicWallCtrl;
        private FocusManager focusManager;
        /// <summary>
        /// Built once in Awake; GetFaceRotation indexes it directly and relies on all six keys
        /// being present.
        /// </summary>
        private Dictionary<FaceType, CubeFace> cubeFaces;
        private bool isInFocus;
        /// <summary>
        /// Captured when a focus transition starts; HandleEventTransitionUpdate interpolates
        /// between these two.
        /// </summary>
        private Quaternion startRotation;
        private Quaternion endRotation;
        /// <summary>
        /// Non-null while a requested rotation runs; RotateCube uses it to drop new requests until
        /// that rotation ends.
        /// </summary>
        private Coroutine rotationCoroutine;

        /// <summary>
        /// Local x scale times half the renderer's x extent, set in Awake; WallHotspot reads it to
        /// size itself.
        /// </summary>
        public float CubeSize { get; private set; }


        public void RotateToFrontFace()
        {
            RotateCube(FaceType.Front);
        }


        public void RotateToLeftFace()
        {
            RotateCube(FaceType.Left);
        }


        public void RotateToRightFace()
        {
            RotateCube(FaceType.Right);
        }


        public void RotateToBottomFace()
        {
            RotateCube(FaceType.Bottom);
        }


        public void RotateToTopFace()
        {
            RotateCube(FaceType.Top);
        }


        /// <summary>
        /// Requests made during a running rotation are dropped, not queued, so a second press
        /// mid-turn has no effect.
        /// </summary>
        private void RotateCube(FaceType faceType)
        {
            if (this.rotationCoroutine != null)
            {
                return;
            }

            this.rotationCoroutine = StartCoroutine(RotateCubeAsync(faceType));
        }


        /// <summary>
        /// Interpolates from the rotation at call time to the face rotation over duration seconds,
        /// once per frame. Example: duration 0.5 with 0.25 s elapsed gives normalized time 0.5,
        /// which the default curve maps to 0.5, a halfway turn. The iteration that first computes a
        /// value above 1 still applies and yields; then the rotation snaps exactly to the target
        /// and the handle is cleared so new requests are accepted.
        /// </summary>
        private IEnumerator RotateCubeAsync(FaceType faceType)
        {
            Quaternion sourceRotation = transform.localRotation;
            Quaternion targetRotation = GetFaceRotation(faceType);
            float startTime = Time.time;
            float normalizedTime = 0.0f;
            while (normalizedTime <= 1.0f)
            {
                normalizedTime = (Time.time - startTime) / this.duration;
                float t = this.easingCurve.Evaluate(normalizedTime);
                transform.localRotation = Quaternion.Lerp(sourceRotation, targetRotation, t);
                yield return null;
            }

            transform.localRotation = targetRotation;
            this.rotationCoroutine = null;
        }


        private void InitializeFaces()
        {
            SetToFace(FaceType.Front, this.frontObject);
            SetToFace(FaceType.Left, this.leftObject);
            SetToFace(FaceType.Right, this.rightObject);
            SetToFace(FaceType.Top, this.topObject);
            SetToFace(FaceType.Bottom, this.bottomObject);
        }

        private void OnValidate()
        {
            if (this.contentObject.activeSelf)
            {
                Log.Error("Set the game-object of the content inactive. Its activation is managed by the CubeWall behaviour.");
            }
        }


        /// <summary>
        /// BuildUp must run before AddModuleChecker because it fills matchMaker, and the face table
        /// must exist before InitializeFaces or any focus event reads a rotation.
        /// </summary>
        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);

            this.magicWallCtrl = GetComponentInParent<MagicWallCtrl>();

            var bounds = cubeTransform.GetComponent<Renderer>().bounds;
            // Example: local x scale 2 and a renderer x extent of 1 give CubeSize 2 × 0.5 = 1.
            this.CubeSize = cubeTransform.localScale.x * (bounds.extents.x * 0.5f);

            // Same formula per axis, so each face offset uses the half size of its own axis.
            var tempCubeSize = new Vector3(cubeTransform.localScale.x * (bounds.extents.x * 0.5f),
                                            cubeTransform.localScale.y * (bounds.extents.y * 0.5f),
                                            cubeTransform.localScale.z * (bounds.extents.z * 0.5f));
            this.cubeFaces = CreateCubeFaces(this.CubeSize, tempCubeSize);

            InitializeFaces();

            this.matchMaker.AddModuleChecker<FocusManager>(HandleFocusManagerAppeared);
        }


        /// <summary>
        /// Deactivation stops the coroutine before it clears rotationCoroutine, so the handle is
        /// cleared here; otherwise RotateCube would drop every later request. The tile then returns
        /// to rest: back face toward the viewer, content hidden and icon shown.
        /// </summary>
        private void OnDisable()
        {
            this.rotationCoroutine = null;
            InitializeFaces();
            this.contentObject.SetActive(false);
            transform.localRotation = GetFaceRotation(FaceType.Back);

            if (this.iconObject != null)
            {
                this.iconObject.SetActive(true);
            }
        }


        private void OnDestroy()
        {
            if (this.focusManager != null)
            {
                this.focusManager.EventTransitionStarted -= HandleEventTransitionStarted;
                this.focusManager.EventTransitionFinished -= HandleEventTransitionFinished;
                this.focusManager.EventTransitionUpdate -= HandleEventTransitionUpdate;
            }
        }


        /// <summary>
        /// The match maker passes the FocusManager instance; all three focus handlers and
        /// IsFocusPoint depend on focusManager being set here.
        /// </summary>
        private void HandleFocusManagerAppeared(object sender, MatchMakerArgs matchMakerArgs)
        {
            this.focusManager = (FocusManager)matchMakerArgs.Object;
            this.focusManager.EventTransitionStarted += HandleEventTransitionStarted;
            this.focusManager.EventTransitionFinished += HandleEventTransitionFinished;
            this.focusManager.EventTransitionUpdate += HandleEventTransitionUpdate;
        }


        /// <summary>
        /// Only the tile gaining or losing focus reacts. The gaining tile aims for its front, shows
        /// its content and registers with MagicWallCtrl; the losing tile aims for its back, asks
        /// the controller to hide it and shows its icon. The start is the current rotation, so the
        /// turn continues from wherever the tile stands.
        /// </summary>
        private void HandleEventTransitionStarted(object sender)
        {
            if (!IsFocusPoint)
            {
                return;
            }

            if (this.focusPoint == this.focusManager.GetCurrentFocusPointReference())
            {
                this.endRotation = GetFaceRotation(FaceType.Front);
                this.contentObject.SetActive(true);
                this.magicWallCtrl.ShowWallElement(this);
            }
            else
            {
                this.endRotation = GetFaceRotation(FaceType.Back);
                this.magicWallCtrl.HideWallElement();

                if (this.iconObject != null)
                {
                    this.iconObject.SetActive(true);
                }
            }

            this.startRotation = transform.localRotation;
        }


        /// <summary>
        /// The tile that lost focus hides its content after turning away, and the tile that gained
        /// focus hides its icon; both snap to the end rotation so the final pose does not depend on
        /// the last update value.
        /// </summary>
        private void HandleEventTransitionFinished(object sender)
        {
            if (!IsFocusPoint)
            {
                return;
            }

            if (this.focusPoint == this.focusManager.GetLastFocusPointReference())
            {
                this.contentObject.SetActive(false);
            }
            else if (null != this.iconObject)
            {
                this.iconObject.SetActive(false);
            }

            transform.localRotation = this.endRotation;
        }


        private void HandleEventTransitionUpdate(object sender, float transitionPercentage)
        {
            if (!IsFocusPoint)
            {
                return;
            }

            // The percentage is the Lerp factor directly; Quaternion.Lerp clamps it to 0..1, so
            // 0.5 gives a halfway turn.
            transform.localRotation = Quaternion.Lerp(this.startRotation, this.endRotation, transitionPercentage);
        }


        /// <summary>
        /// True when this tile's focus point is the one being focused or the one just left.
        /// </summary>
        private bool IsFocusPoint
        {
            get { return this.focusPoint == this.focusManager.GetCurrentFocusPointReference() || this.focusPoint == this.focusManager.GetLastFocusPointReference(); }
        }


        private void SetToFace(FaceType faceType, GameObject cubeObject)
        {
            if (cubeObject == null)
            {
                return;
            }

            CubeFace face;
            if (!this.cubeFaces.TryGetValue(faceType, out face))
            {
                return;
            }

            cubeObject.transform.localPosition = face.Position;
            cubeObject.transform.localRotation = face.Rotation;
        }


        private Quaternion GetFaceRotation(FaceType faceType)
        {
            return this.cubeFaces[faceType].Rotation;
        }


        /// <summary>
        /// Offsets each face by half the size along its axis from the cube centre. Example: size
        /// (1, 1, 1) puts Left at (-0.5, 0, 0) with a 90 degree yaw and Front at (0, 0, -0.5) with
        /// no rotation.
        /// </summary>
        private Dictionary<FaceType, CubeFace> CreateCubeFaces(float cubeSize, Vector3 tempCubeSize)
        {
            var halfSize = tempCubeSize * 0.5f;
            var cubeFaces = new Dictionary<FaceType, CubeFace>();
            cubeFaces.Add(FaceType.Left, new CubeFace(new Vector3(-halfSize.x, 0.0f, 0.0f), Quaternion.Euler(0.0f, 90.0f, 0.0f)));
            cubeFaces.Add(FaceType.Right, new CubeFace(new Vector3(halfSize.x, 0.0f, 0.0f), Quaternion.Euler(0.0f, -90.0f, 0.0f)));
            cubeFaces.Add(FaceType.Top, new CubeFace(new Vector3(0.0f, halfSize.y, 0.0f), Quaternion.Euler(90.0f, 0.0f, 0.0f)));
            cubeFaces.Add(FaceType.Bottom, new CubeFace(new Vector3(0.0f, -halfSize.y, 0.0f), Quaternion.Euler(-90.0f, 0.0f, 0.0f)));
            cubeFaces.Add(FaceType.Front, new CubeFace(new Vector3(0.0f, 0.0f, -halfSize.z), Quaternion.identity));
            cubeFaces.Add(FaceType.Back, new CubeFace(new Vector3(0.0f, 0.0f, halfSize.z), Quaternion.Euler(0.0f, 180.0f, 0.0f)));


            return cubeFaces;
        }

        private enum FaceType { Left, Right, Top, Bottom, Front, Back }

        private class CubeFace
        {
            public CubeFace(Vector3 position, Quaternion rotation)
            {
                this.Position = position;
                this.Rotation = rotation;
            }

            public Vector3 Position { get; private set; }

            public Quaternion Rotation { get; private set; }
        }
    }
}
