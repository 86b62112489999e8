/*
 * Shows one element at a time from a GalleryContentProvider, keeping the loaded neighbours one
 * HorizontalOffset to each side so that all three slide together. Touch flick and pan handlers
 * only store flags and data, and Update consumes them each frame through HandleGesture before
 * advancing any running position animation. A move to a distant element happens one step at a
 * time: SequentialElementTransition animates the current element off screen, and when that
 * animation ends Update loads the neighbour as the new current element and starts the next step,
 * until moveToElementNumber is reached. Another IGalleryMoveLocker can hold a move lock that stops
 * gesture handling until it is released, or until MoveToNextElement or MoveToPreviousElement drops
 * it by force.
 */
namespace Lorsavo.LorveVio.Core.UI.Gallery {
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Lorsavo.LorveVio.Core.InputController;
    using Lorsavo.LorveVio.Core.UnityUtils;
    using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
    using Lorsavo.LorveVio.Core.Utils;
    using Lorsavo.LorveVio.Experience.Hotspot;

    public class HorizontalGallery : Gallery, IGalleryMoveLocker {

        /// <summary>
        /// Direction of a one-step move: MoveToPrevious slides the content right and MoveToNext
        /// slides it left.
        /// </summary>
        private enum ElementMove {
            MoveToNext,
            MoveToPrevious
        }

        /// <summary>
        /// Fraction of the window width that a released pan must exceed to change element; with a
        /// window 1000 wide, the threshold is 300 units on either side of the centre.
        /// </summary>
        private const float MoveElementDistanceFactor = 0.3f;

        /// <summary>
        /// Source of flick and pan events; if it is not assigned in the inspector, Initialize looks
        /// it up on the same GameObject.
        /// </summary>
        [SerializeField]
        private TouchInputController touchController;
        [SerializeField]
        private AnimationCurve transitionCurve;
        /// <summary>
        /// Seconds that an animation covering exactly one window width takes; AnimatePosition
        /// scales this by the distance travelled.
        /// </summary>
        [SerializeField]
        private float transitionDuration;
        /// <summary>
        /// Extra gap added between adjacent elements by HorizontalOffset.
        /// </summary>
        [SerializeField]
        private float pageSpacing;

        /// <summary>
        /// Assigned in Initialize's callback once the provider is initialized; Reload asks it to
        /// reload before the setup runs again.
        /// </summary>
        private GalleryContentProvider contentProvider;

        /// <summary>
        /// The three displayed slots. Previous and next stay null at the ends of the list, or until
        /// their load callback runs.
        /// </summary>
        private RectTransform currentElementObject;
        private RectTransform previousElementObject;
        private RectTransform nextElementObject;

        private float windowWidth;
        private float windowHeight;

        /// <summary>
        /// Lets the setup body of Initialize run once; Reload swaps in a fresh lock so that the
        /// setup can run again.
        /// </summary>
        private SingleExecutionLock initializerLock = new SingleExecutionLock(false);
        /// <summary>
        /// The component currently holding the move lock, or null when no lock is held.
        /// </summary>
        private IGalleryMoveLocker isMoveLockedBy;

        /// <summary>
        /// currentElementNumber is the element shown, moveToElementNumber is the final target of a
        /// multi-step move, and newElementNumber is the single step chosen by
        /// SequentialElementTransition, which is loaded when its animation ends.
        /// </summary>
        private int currentElementNumber;
        private int newElementNumber;
        private int moveToElementNumber;

        /// <summary>
        /// Pan release threshold in units, computed from the window width in Initialize.
        /// </summary>
        private float moveElementDistance;

        private Vector2 transitionPositionStart;
        private Vector2 transitionPositionEnd;
        /// <summary>
        /// ResetAnimation sets this to -1 to mean that no animation is running, and Update skips
        /// animation while it is negative.
        /// </summary>
        private float transitionStartTime;
        private float transitionDurationTime;
        /// <summary>
        /// True only while a step started by SequentialElementTransition is animating; a snap back
        /// through ResetElementTransition leaves it false.
        /// </summary>
        private bool isElementTransition;
        /// <summary>
        /// The gesture flags are set by the touch handlers and cleared at the end of HandleGesture.
        /// isFlickActive persists across frames so that the end of a pan that was already treated
        /// as a flick does not move again.
        /// </summary>
        private bool isFlickGesture;
        private bool isPanGesture;
        private bool isFlickActive;
        private ElementMove flickElementDirection;

        /// <summary>
        /// Latest pan state and delta from OnElementPan, plus the time the pan began, which is used
        /// to delay dragging until the flick time has passed.
        /// </summary>
        private GestureState panGestureState;
        private float panAnimationStartTime;
        private Vector2 panDeltaPosition;

        /// <summary>
        /// Prevents a second subscription, since both Initialize and OnEnable register the
        /// handlers.
        /// </summary>
        private bool gestureHandlersRegistered;

        /// <summary>
        /// A single args object that is reused for every event this gallery raises, so handlers
        /// that keep it will see it change on later events.
        /// </summary>
        private GalleryEventArgs galleryEventArgs = new GalleryEventArgs();

        private HotspotTransitionController transitionController;

        public HorizontalGallery() {
        }

        public override RectTransform CurrentElement {
            get {
                return this.currentElementObject;
            }
        }

        public override int CurrentElementNumber {
            get {
                return this.currentElementNumber;
            }
        }

        public override void MoveToPreviousElement() {
            MoveCurrentElement(ElementMove.MoveToPrevious);
        }

        public override void MoveToNextElement() {
            MoveCurrentElement(ElementMove.MoveToNext);
        }

        /// <summary>
        /// Raises CurrentElementChange first. It then either jumps straight to the element and
        /// reloads its neighbours, or stores the element as the target and steps toward it one
        /// element per animation. A smooth move from 0 to 3 runs three animations, and each one
        /// ends in Update with LoadElement of the next number.
        /// </summary>
        public override void MoveToElement(int elementIndex, bool smoothTransition) {
            this.OnCurrentElementChange(elementIndex);

            if(smoothTransition == false) {
                LoadElement(elementIndex);
                ResetElementTransition();
            } else {
                this.moveToElementNumber = elementIndex;
                SequentialElementTransition();
            }
        }

        public override float WindowWidth {
            get {
                return this.windowWidth;
            }
        }

        public override float WindowHeight {
            get {
                return this.windowHeight;
            }
        }

        /// <summary>
        /// Also returns true when the requester is null and no lock is held.
        /// </summary>
        public override bool IsMoveLockedBy(IGalleryMoveLocker requester) {
            return isMoveLockedBy == requester;
        }


        /// <summary>
        /// Grants the lock only to a non-null requester, and only while nobody holds it and no step
        /// animation is running; the return value tells whether it was granted.
        /// </summary>
        public override bool LockMove(IGalleryMoveLocker requester) {
            if(requester != null && !IsMoveLocked && !isElementTransition) {
                isMoveLockedBy = requester;
                return true;
            }
            return false;
        }

        public override void UnlockMove(IGalleryMoveLocker requester) {
            UnlockMove(requester, false);
        }

        /// <summary>
        /// With force set, the lock is dropped regardless of who holds it, and the holder is told
        /// through OnForcedUnlock whenever it is not the requester.
        /// </summary>
        private void UnlockMove(IGalleryMoveLocker requester, bool force) {
            if(IsMoveLockedBy(requester) || force) {
                if(isMoveLockedBy != requester) {
                    isMoveLockedBy.OnForcedUnlock(this);
                }
                isMoveLockedBy = null;
            }
        }

        public override TouchInputController TouchInputController {
            get {
                return this.touchController;
            }
        }

        /// <summary>
        /// Runs its body once per lock. It takes the optional hotspot transition controller from
        /// the parents and waits for the content provider to be initialized. It then measures the
        /// window, loads element 0 with its neighbours, subscribes to gestures and hotspot events,
        /// and reports the lock as finished.
        /// </summary>
        public override void Initialize(Action callWhenFinished = null) {
            if(initializerLock.Execute(callWhenFinished) == true) {
                this.transitionController = this.GetComponentInParent<HotspotTransitionController>();

                this.gameObject.GetInitializedComponent<GalleryContentProvider>((initContentProvider) => {
                    this.contentProvider = initContentProvider;

                    if(touchController == null) {
                        touchController = GetComponent<TouchInputController>();
                    }

                    var rectTransform = GetComponent<RectTransform>();
                    windowWidth = rectTransform.rect.width;
                    windowHeight = rectTransform.rect.height;
                    moveElementDistance = windowWidth * MoveElementDistanceFactor;

                    // forceReinit makes element 0 load even though currentElementNumber already
                    // defaults to 0, which would otherwise make LoadElement return early.
                    LoadElement(0, true);
                    ResetElementTransition();

                    RegisterGestureHandlers();

                    if(this.transitionController != null) {
                        transitionController.TransitionToWorldEndEvent += OnContainingHotspotClosed;
                        transitionController.TransitionToScreenStartEvent += OnContainingHotspotOpened;
                    }

                    initializerLock.Finished();
                });
            }
        }

        /// <summary>
        /// Acts only after a first initialization. It reloads the provider's content and replaces
        /// the lock, so that Initialize runs its whole setup again, including loading element 0.
        /// </summary>
        public override void Reload() {
            if(initializerLock.WasExecuted) {
                this.contentProvider.Reload();
                initializerLock = new SingleExecutionLock(false);
                Initialize();
            }
        }

        #region Implementation of IGalleryMoveLocker

        public void OnForcedUnlock(Gallery gallery) {
            Log.Error("Should not happen!");
        }

        #endregion

        #region Unity events

        /// <summary>
        /// Editor-time check that logs an error when no touch controller is assigned or present, or
        /// when no content provider is on the object.
        /// </summary>
        private void OnValidate() {
            if(TouchInputController == null && GetComponent<TouchInputController>() == null) {
                Log.Error("Reference TouchController is empty and no TouchPannelController on object: " + gameObject.name);
            }

            if(GetComponent<GalleryContentProvider>() == null) {
                Log.Error("No GalleryContentProvider on object: " + gameObject.name);
            }
        }

        protected void Awake() {
            Initialize(null);
        }

        /// <summary>
        /// After the first setup, re-enabling the component reloads element 0 with its neighbours.
        /// The snap back to centre and the handler registration run in either case.
        /// </summary>
        private void OnEnable() {
            if(initializerLock.WasExecuted) {
                LoadElement(0, true);
            }
            ResetElementTransition();
            RegisterGestureHandlers();
        }

        /// <summary>
        /// Gestures are not received while the component is disabled; OnEnable subscribes again.
        /// </summary>
        private void OnDisable() {
            UnregisterGestureHandlers();
        }

        private void OnDestroy() {
            if(transitionController != null) {
                transitionController.TransitionToWorldEndEvent -= OnContainingHotspotClosed;
                transitionController.TransitionToScreenStartEvent -= OnContainingHotspotOpened;
            }
        }

        /// <summary>
        /// Gestures are handled before the animation step, so a pan that cancels a step in this
        /// frame stops that step before the position is advanced.
        /// </summary>
        private void Update() {
            HandleGesture();

            if(transitionStartTime < 0) {
                return;
            }

            // Example: with transitionStartTime 2.0, transitionDurationTime 0.5 and Time.time
            // 2.25, progress is 0.5. That value is passed through transitionCurve to blend between
            // the start and end positions.
            var transitionProgress = (Time.time - transitionStartTime) / transitionDurationTime;

            if(transitionProgress < 1) {
                float curveValue = transitionCurve.Evaluate(transitionProgress);
                var newPosition = Vector2.Lerp(transitionPositionStart, transitionPositionEnd, curveValue);
                SetElementPosition(newPosition);
            } else {
                // The animation is cleared and the element is placed exactly at its end point. If
                // the target has not been reached yet, the step chosen last becomes current and
                // the next step starts, so a jump from 0 to 2 loads 1 here and then 2 on the
                // following completion.
                ResetAnimation();
                SetElementPosition(transitionPositionEnd);

                if(currentElementNumber != moveToElementNumber) {
                    LoadElement(newElementNumber);
                    SequentialElementTransition();
                }
            }
        }
        #endregion

        /// <summary>
        /// While the gallery is locked or shows no element, it returns before the flags are
        /// cleared, so pending gestures are handled once it is unlocked.
        /// </summary>
        private void HandleGesture() {
            if(IsMoveLocked || this.currentElementObject == null) {
                return;
            }

            // A flick always moves one step, and it marks the gesture so that the pan end which
            // follows does not also move.
            if(isFlickGesture) {
                MoveCurrentElement(flickElementDirection);
                isFlickActive = true;
            } else if(isPanGesture) {
                if(panGestureState == GestureState.Began) {
                    panAnimationStartTime = Time.time;
                    isFlickActive = false;
                } else if(panGestureState == GestureState.Updated) {
                    // Dragging starts only after FlickTime has passed since the pan began, leaving
                    // time for a flick to be recognised. A drag during a step animation stops the
                    // step where it is and drops the remaining target, instead of moving the
                    // element.
                    if(Time.time > (panAnimationStartTime + touchController.FlickTime)) {
                        if(isElementTransition == true) {
                            ResetAnimation();
                            moveToElementNumber = currentElementNumber;
                        } else {
                            HorizontalElementPan(panDeltaPosition.x);
                        }
                    }
                } else if(panGestureState == GestureState.Ended) {
                    // On release, the element moves one step if it was dragged past the threshold
                    // (right shows the previous element, left the next), and otherwise springs
                    // back to centre. With a threshold of 300, an element at x = 350 goes to the
                    // previous one.
                    if(isFlickActive == false) {
                        var currentPosition = currentElementObject.anchoredPosition;
                        if(currentPosition.x > moveElementDistance) {
                            MoveCurrentElement(ElementMove.MoveToPrevious);
                        } else if(currentElementObject.anchoredPosition.x < -moveElementDistance) {
                            MoveCurrentElement(ElementMove.MoveToNext);
                        } else {
                            ResetElementTransition();
                        }
                    }
                }
            }

            isFlickGesture = false;
            isPanGesture = false;
        }

        /// <summary>
        /// A positive x direction, meaning a flick to the right, selects the previous element.
        /// </summary>
        private void OnElementFlick(object sender, FlickEventArgs eventArgs) {
            isFlickGesture = true;
            if(eventArgs.Direction.x > 0) {
                flickElementDirection = ElementMove.MoveToPrevious;
            } else {
                flickElementDirection = ElementMove.MoveToNext;
            }
        }

        private void OnElementPan(object sender, PanEventArgs eventArgs) {
            isPanGesture = true;
            panGestureState = eventArgs.GestureState;
            panDeltaPosition = eventArgs.DeltaPosition;
        }

        /// <summary>
        /// Subscribes only when a controller exists, the handlers are not yet subscribed, and the
        /// component is enabled, because Initialize can run while the component is disabled.
        /// </summary>
        private void RegisterGestureHandlers() {
            if(touchController != null && !gestureHandlersRegistered && enabled) {
                this.touchController.FlickEventHandler += this.OnElementFlick;
                this.touchController.PanEventHandler += this.OnElementPan;
                gestureHandlersRegistered = true;
            }
        }

        private void UnregisterGestureHandlers() {
            if(touchController != null && gestureHandlersRegistered) {
                touchController.FlickEventHandler -= this.OnElementFlick;
                touchController.PanEventHandler -= this.OnElementPan;
                gestureHandlersRegistered = false;
            }
        }

        private bool IsMoveLocked {
            get {
                return isMoveLockedBy != null;
            }
        }

        /// <summary>
        /// Adds the drag delta to the current x and clamps the result. Without a previous element x
        /// is at most 0, and with one it is at most a window width; without a next element x is at
        /// least 0, and with one it is at least minus a window width. Window 1000 with only a next
        /// element: 1200 becomes 0 and -1500 becomes -1000.
        /// </summary>
        private void HorizontalElementPan(float offsetPosition) {
            var currentPosition = currentElementObject.anchoredPosition;
            currentPosition.x += offsetPosition;

            if(this.previousElementObject == null) {
                currentPosition.x = System.Math.Min(0, currentPosition.x);
            } else {
                currentPosition.x = System.Math.Min(windowWidth, currentPosition.x);
            }

            if(this.nextElementObject == null) {
                currentPosition.x = Math.Max(0, currentPosition.x);
            } else {
                currentPosition.x = Math.Max(-windowWidth, currentPosition.x);
            }

            SetElementPosition(currentPosition);
        }

        /// <summary>
        /// Any held lock is dropped first, and its holder is notified. The target then shifts by
        /// one, but a move against an ongoing run resets the target to the current element.
        /// Example: with current 2 and target 5, a previous move sets the target to 2 and the
        /// element springs back; with both at 2, the target becomes 1. Moving forward also needs
        /// the provider to report the next element as loaded.
        /// </summary>
        private void MoveCurrentElement(ElementMove elementDirection) {
            if(IsMoveLocked) {
                UnlockMove(this, true);
            }

            if(this.currentElementObject == null) {
                return;
            }

            switch(elementDirection) {
                case ElementMove.MoveToNext:
                    // Force move back to element we are set to  
                    if(currentElementNumber > moveToElementNumber) {
                        moveToElementNumber = currentElementNumber;
                    } else if(moveToElementNumber < this.contentProvider.ElementCount - 1 && this.contentProvider.ElementLoaded(moveToElementNumber + 1) == true) {
                        ++moveToElementNumber;
                    }
                    break;

                case ElementMove.MoveToPrevious:
                    // Force move back to element we are set to  
                    if(currentElementNumber < moveToElementNumber) {
                        moveToElementNumber = currentElementNumber;
                    } else if(moveToElementNumber > 0) {
                        --moveToElementNumber;
                    }
                    break;
            }

            // Listeners receive the target number, which can equal the current one when nothing
            // moves.
            OnCurrentElementChange(moveToElementNumber);

            if(currentElementNumber != moveToElementNumber) {
                SequentialElementTransition();
            } else {
                ResetElementTransition();
            }
        }

        /// <summary>
        /// Starts one step toward moveToElementNumber, unless the target is already reached or a
        /// step is running; the running step's completion in Update starts the next one. The step
        /// is clamped to the valid range. A lower number slides the current element right by
        /// HorizontalOffset, and a higher number slides it left.
        /// </summary>
        private void SequentialElementTransition() {
            if(currentElementNumber == moveToElementNumber || isElementTransition == true) {
                return;
            }

            isElementTransition = true;

            var elementMoveDirection = moveToElementNumber - currentElementNumber;
            elementMoveDirection = Math.Sign(elementMoveDirection);
            newElementNumber = Math.Max(0, Math.Min(currentElementNumber + elementMoveDirection, contentProvider.ElementCount-1));

            Vector2 nextPosition = this.currentElementObject.anchoredPosition;
            if(newElementNumber < currentElementNumber) {
                nextPosition.x = HorizontalOffset;  // move right
            } else {
                nextPosition.x = -HorizontalOffset;  // move left
            }
            AnimatePosition(nextPosition);
        }

        /// <summary>
        /// Drops any remaining target and animates the current element back to x = 0, keeping its
        /// y.
        /// </summary>
        private void ResetElementTransition() {
            moveToElementNumber = currentElementNumber;
            ResetAnimation();

            if(this.currentElementObject != null) {
                AnimatePosition(new Vector2(0, this.currentElementObject.anchoredPosition.y));
            }
        }

        /// <summary>
        /// Neighbours follow the current element at plus and minus HorizontalOffset on x and keep
        /// their own y. The Unity object checks skip slots that are null or destroyed.
        /// </summary>
        private void SetElementPosition(Vector2 position) {
            if(currentElementObject) {
                currentElementObject.anchoredPosition = position;
            }

            var offset = HorizontalOffset;

            if(previousElementObject) {
                var previousPosition = previousElementObject.anchoredPosition;
                previousPosition.x = position.x - offset;
                previousElementObject.anchoredPosition = previousPosition;
            }

            if(nextElementObject) {
                var nextPosition = nextElementObject.anchoredPosition;
                nextPosition.x = position.x + offset;
                nextElementObject.anchoredPosition = nextPosition;
            }
        }

        /// <summary>
        /// Unless forced, does nothing for the element that is already current. Otherwise all three
        /// slots are moved to the origin, hidden and cleared, and then the new current element is
        /// requested. The neighbours are requested only in that callback, because their placement
        /// needs the current element's size. For element 0 of 5, only element 1 is requested as a
        /// neighbour.
        /// </summary>
        private void LoadElement(int elementNumber, bool forceReinit = false) {
            if(!forceReinit && elementNumber == currentElementNumber) {
                return;
            }

            currentElementNumber = elementNumber;

            if(currentElementObject) {
                currentElementObject.anchoredPosition = Vector2.zero;
                currentElementObject.gameObject.SetActive(false);
                currentElementObject = null;
            }

            if(previousElementObject) {
                previousElementObject.anchoredPosition = Vector2.zero;
                previousElementObject.gameObject.SetActive(false);
                previousElementObject = null;
            }

            if(nextElementObject) {
                nextElementObject.anchoredPosition = Vector2.zero;
                nextElementObject.gameObject.SetActive(false);
                nextElementObject = null;
            }

            this.contentProvider.LoadElement(currentElementNumber, (loadedElementNumber, elementObject) => {
                OnCurrentElementLoaded(loadedElementNumber, elementObject);

                var previousElementNumber = loadedElementNumber - 1;
                if(previousElementNumber >= 0) {
                    this.contentProvider.LoadElement(previousElementNumber, this.OnPreviousElementLoaded);
                }
                var nextElementNumber = loadedElementNumber + 1;
                if(nextElementNumber < this.contentProvider.ElementCount) {
                    this.contentProvider.LoadElement(nextElementNumber, this.OnNextElementLoaded);
                }
            });
        }

        /// <summary>
        /// Distance between the centre of the current element and a neighbour's centre: half of the
        /// wider of the element's scaled width and the window, plus half the window, plus
        /// pageSpacing. With a window of 1000, an element of 1400 and spacing of 20, the result is
        /// (1400 + 1000) / 2 + 20 = 1220.
        /// </summary>
        private float HorizontalOffset {
            get {
                var elementCenterWidth = Mathf.Max(currentElementObject.GetSizeDeltaScaled().x, this.windowWidth);
                return (elementCenterWidth + windowWidth) * 0.5f + pageSpacing;
            }
        }

        /// <summary>
        /// Starts from the current position, and the duration scales with distance. With
        /// transitionDuration 0.4 and a window of 1000, a 500-unit move lasts 0.2 seconds.
        /// </summary>
        private void AnimatePosition(Vector2 position) {
            this.transitionPositionStart = currentElementObject.anchoredPosition;
            this.transitionPositionEnd = position;
            this.transitionStartTime = Time.time;
            this.transitionDurationTime = transitionDuration * Vector2.Distance(transitionPositionStart, transitionPositionEnd) / windowWidth;
        }

        /// <summary>
        /// Stops Update from animating and clears the step flag, without moving anything.
        /// </summary>
        private void ResetAnimation() {
            transitionStartTime = -1f;
            isElementTransition = false;
        }

        /// <summary>
        /// Shows the loaded element centred, with any neighbours that are set placed beside it, and
        /// then raises CurrentElementWasSet.
        /// </summary>
        private void OnCurrentElementLoaded(int elementNumber, RectTransform elementObject) {
            Log.Debug("OnCurrentElementLoaded on " + this.gameObject.name);

            this.currentElementObject = elementObject;
            currentElementObject.gameObject.SetActive(true);
            SetElementPosition(Vector2.zero);
            OnCurrentElementWasSet();
        }

        /// <summary>
        /// Neighbours are placed at y = 0 with the offset taken from the current element, which is
        /// already set when these callbacks run.
        /// </summary>
        private void OnPreviousElementLoaded(int elementNumber, RectTransform elementObject) {
            Log.Debug("OnPreviousElementLoaded on " + this.gameObject.name);

            this.previousElementObject = elementObject;
            this.previousElementObject.gameObject.SetActive(true);
            this.previousElementObject.anchoredPosition = new Vector2(-HorizontalOffset, 0);
        }

        private void OnNextElementLoaded(int elementNumber, RectTransform elementObject) {
            Log.Debug("OnNextElementLoaded on " + this.gameObject.name);

            this.nextElementObject = elementObject;
            this.nextElementObject.gameObject.SetActive(true);
            this.nextElementObject.anchoredPosition = new Vector2(HorizontalOffset, 0);
        }

        /// <summary>
        /// When the containing hotspot finishes closing, the gallery jumps back to element 0
        /// without animation. When one starts opening, listeners receive CurrentElementWasSet again
        /// for the current element.
        /// </summary>
        private void OnContainingHotspotClosed(object sender, EventArgs e) {
            MoveToElement(0, false);
        }

        private void OnContainingHotspotOpened(object sender, System.EventArgs e) {
            OnCurrentElementWasSet();
        }

        private void OnCurrentElementWasSet() {
            var eventHandler = this.CurrentElementWasSet;
            if(eventHandler != null) {
                this.galleryEventArgs.CurrentElementNumber = this.currentElementNumber;
                eventHandler(this, this.galleryEventArgs);
            }
        }

        private void OnCurrentElementChange(int elementNumber) {
            var eventHandler = this.CurrentElementChange;
            if(eventHandler != null) {
                this.galleryEventArgs.CurrentElementNumber = elementNumber;
                eventHandler(this, this.galleryEventArgs);
            }
        }
    }
}
