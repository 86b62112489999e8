using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using Lorsavo.LorveVio.Experience.FocusManagement;
using Lorsavo.LorveVio.Experience.ObjectRotation;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ModuleCombination {

    /// <summary>
    /// Rotates the object when an FocusPoint is focused or unfocused.
    /// Associated with the rotationline transform.
    /// When the rotation is reset, it is correted, that the camera always looks along the move axis.
    /// </summary>
    public class ScreenRelativeObjectRotatorZoom : MonoBehaviour {
        [SerializeField]
        FocusPoint focusPoint;

        /// <summary>
        /// The animation time, during which focus animation happened.
        /// From start to end of focus animation the object is rotated back to its original rotation.
        /// The right direction is front view of the object. This correction (back) will be ended before focus animation ends.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        float rotationAnimationZoomIn = 0.55f;

        /// <summary>
        /// The rotation easing during focus ease animation.
        /// </summary>
        [SerializeField]
        EasingFunctions.EasingType rotationAnimationZoomInEase;

        [SerializeField]
        UnityEngine.Vector2 startEuler;

        [Inject]
        protected MatchMaker matchMaker;

        FocusManager focusManager;

        /// <summary>
        /// The rotation target is the view rotation from create (start) on.
        /// </summary>
        Quaternion rotationStart;

        /// <summary>
        /// The rotation current is the rotation of view at start of focus animation.
        /// During focus animation it is lerp to target when animation progression is beyond xxx.
        /// </summary>
        Quaternion rotationCurrent = Quaternion.identity;

        /// <summary>
        /// The object rotator.
        /// </summary>
        ScreenRelativeObjectRotator objectRotator;

        [SerializeField]
        bool deactivateColliderOnNotRotate;

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        void Awake() {
            IoCContainer.Instance.BuildUp(this);
            matchMaker.AddModuleChecker<FocusManager>(HandleFocusManagerAppeared);

            objectRotator = GetComponent<ScreenRelativeObjectRotator>();
            rotationStart = objectRotator.RotationCurrentLocal;
            EnableRotator(false);
            var fpch = GetComponent<FocusPointClickHandler>();
            if (fpch != null) {
                fpch.SetDisableHandlerOnFocused(false);
            }
            UpdateCollider();
        }

        void OnDestroy() {
            if (focusManager != null) {
                focusManager.EventTransitionStateChanged -= HandleFocusManagerTransitionStateChanged;
                focusManager.EventTransitionUpdate -= HandleEventTransitionAnimation;
            }
        }

        void UpdateCollider() {
            if (focusManager != null) {
                if (deactivateColliderOnNotRotate) {
                    GetComponent<Collider>().enabled = focusManager.GetCurrentFocusPointReference() == focusPoint && focusManager.GetTransitionState() == FocusManager.TransitionState.Active;
                }
            }
        }

        void HandleFocusManagerAppeared(System.Object sender, MatchMakerArgs args) {
            focusManager = (FocusManager)args.Object;
            focusManager.EventTransitionStateChanged += HandleFocusManagerTransitionStateChanged;
            focusManager.EventTransitionUpdate += HandleEventTransitionAnimation;
            UpdateCollider();
        }

        /// <summary>
        /// Handles the FocusManager event transition state.
        /// It is sent three times each transition:
        /// BeginTransition, Transitioning and EndTransition.
        /// </summary>
        void HandleFocusManagerTransitionStateChanged(System.Object sender, FocusManager.TransitionState transitionState) {
            if (focusManager.GetCurrentFocusPointReference() == focusPoint && transitionState == FocusManager.TransitionState.Active) {
                EnableRotator(true);
            }
            else {
                EnableRotator(false);
                objectRotator.DisableOwnAxisHandling();
                axisSet = false;
            }
            UpdateCollider();
            if (focusManager.GetLastFocusPointReference() == focusPoint && transitionState == FocusManager.TransitionState.Transitioning) {
                rotationCurrent = objectRotator.RotationCurrentLocal;
            }
        }

        bool axisSet;

        /// <summary>
        /// Handles the FocusManager transition animation.
        /// This method is only called when transition state machine transitions
        /// from one Transition node to the other Transition node.
        /// If f.e. during a transition, the FocusManager and the DetailView
        /// correspond to the same Transition node, then this method will not be called.
        /// </summary>
        void HandleEventTransitionAnimation(System.Object sender, float percentage) {
            if (focusManager.GetLastFocusPointReference() == focusPoint) {

                // rotate back to origin view during unfocus transition.
                objectRotator.RotationCurrentLocal = Quaternion.Lerp(rotationCurrent,
                        rotationStart, percentage);
            }
            else if (focusManager.GetCurrentFocusPointReference() == focusPoint) {
                if (percentage >= rotationAnimationZoomIn) {
                    if (!axisSet) {
                        axisSet = true;
                        objectRotator.SetRotationAxis();
                    }
                    // direct set of rotation animation could do here, but we use the ObjectRotator's Rotate method.

                    float animationPositionZoomIn = EasingFunctions.Ease(Mathf.InverseLerp(rotationAnimationZoomIn, 1f, percentage), rotationAnimationZoomInEase);

                    objectRotator.ResetManualRotation();
                    objectRotator.Rotate(startEuler * animationPositionZoomIn);
                    objectRotator.DoCorrect(animationPositionZoomIn);
                }
            }
        }

        /// <summary>
        /// Enables/disables all ScreenRelativeObjectRotatorDrivers and disables the own ScreenRelativeObjectRotator.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        void EnableRotator(bool enable) {
            foreach (var driver in gameObject.GetComponentsByInterface<IScreenRelativeObjectRotatorDriver>()) {
                driver.SetEnabled(enable);
            }
            objectRotator.enabled = enable;
        }


        public void SetFocusPoint(FocusPoint fp) {
            focusPoint = fp;
        }

        Quaternion ConvertRotationViewer2World(float rotateLeftRight, float rotateUpDown) {
            var vs2w = objectRotator.GetViewerSystem2WorldMatrix();

            var axisUp = objectRotator.axisUp;
            var axisRight = objectRotator.axisRight;

            var axisUpOuter = vs2w.MultiplyVector(axisUp);
            var axisRightOuter = vs2w.MultiplyVector(axisRight);

            var outerRotationLeftRight = Quaternion.identity;
            outerRotationLeftRight *= Quaternion.AngleAxis(rotateLeftRight, axisUpOuter);
            outerRotationLeftRight *= Quaternion.AngleAxis(-rotateUpDown, axisRightOuter);

            return outerRotationLeftRight;
        }
    }
}
