/*
 * Extends Unity's ScrollRect so that horizontal scrolling settles on evenly spaced pages.
 * Initialize records the content's local position for each page by stepping
 * horizontalNormalizedPosition, and Update reruns it whenever the viewport's world-to-local matrix
 * changes, restoring the current page. Drag and swipe input arrives through the custom gesture
 * interfaces, while the ScrollRect pointer overrides are emptied. When a drag ends or a swipe
 * occurs, the next LateUpdate picks a page instead of running ScrollRect's own LateUpdate, and
 * Update eases the content there with SmoothDamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Lorsavo.LorveVio.Core.InputController;

namespace Lorsavo.LorveVio.Core.UI {
    public class SnapScrollRect : ScrollRect, IDragGestureHandler, ISwipeGestureHandler {
        /// <summary>
        /// Number of pages. Initialize overwrites it, and Update passes it back in when
        /// reinitializing.
        /// </summary>
        [SerializeField]
        private int pageCount;

        private int pageIndex;
        /// <summary>
        /// Content local position for each page, starting at index 0. Later pages have smaller x,
        /// which ProcessDrag relies on when it compares against neighbouring pages.
        /// </summary>
        private List<Vector3> pagePositions;
        private bool isInitialized;
        /// <summary>
        /// True while Update is easing the content toward targetPosition.
        /// </summary>
        private bool isSnapToPage;
        private Vector3 targetPosition;
        /// <summary>
        /// SmoothDamp velocity state. ScrollToPage seeds it with the ScrollRect's velocity when
        /// that is faster.
        /// </summary>
        private Vector2 targetVelocity;
        /// <summary>
        /// Set by the gesture handlers and consumed in the next LateUpdate.
        /// </summary>
        private bool isDragEnded;
        private bool isSwipe;

        /// <summary>
        /// Viewport matrix captured at the last completed Initialize; when it differs, Update
        /// reinitializes.
        /// </summary>
        private Matrix4x4 initializeWorldToLocalMatrix;

        /// <summary>
        /// Roughly the time SmoothDamp takes to reach the target page.
        /// </summary>
        [SerializeField]
        private float snapSmoothTime = 0.3f;
        /// <summary>
        /// When false, drags and swipes are ignored, while SetPage and ScrollToPage still work.
        /// </summary>
        [SerializeField]
        private bool isInteractive = true;

        public event EventHandler PageChangedEvent;

        public event EventHandler PageChangedWithGestureEvent;

        public SnapScrollRect() {
            pagePositions = new List<Vector3>();
        }

        public int CurrentPageIndex {
            get {
                return this.pageIndex;
            }
        }

        public bool IsInteractive {
            get {
                return this.isInteractive;
            }
            set {
                this.isInteractive = value;
            }
        }

        /// <summary>
        /// Skips the setup while the component is inactive or the viewport matrix's first element
        /// is zero, leaving isInitialized false so that Update retries. Each page position is
        /// sampled at horizontalNormalizedPosition index / (pageCount - 1): with 3 pages that is 0,
        /// 0.5 and 1. The content is then placed at page 0 even though pageIndex keeps the value
        /// passed in; Update follows with SetPage to move there.
        /// </summary>
        public void Initialize(int pageCount, int pageIndex = 0) {
            isInitialized = false;
            isSnapToPage = false;

            StopMovement();

            this.pageCount = pageCount;
            bool isViewable = this.viewRect.worldToLocalMatrix[0] != 0;
            if(!this.IsActive() || !isViewable) {
                return;
            }

            this.initializeWorldToLocalMatrix = this.viewRect.worldToLocalMatrix;
            pagePositions.Clear();

            float unitLength = 1f / Mathf.Max(1, (this.pageCount - 1));
            for(int index = 0; index < pageCount; index++) {
                this.horizontalNormalizedPosition = index * unitLength;
                this.pagePositions.Add(this.content.localPosition);
            }
            this.pageIndex = pageIndex;

            this.horizontalNormalizedPosition = 0f;
            if(this.pagePositions.Count > 0) {
                this.content.localPosition = this.pagePositions[0];
            }

            isInitialized = true;
        }

        /// <summary>
        /// Jumps without animation and stops both ScrollRect motion and any snap in progress. An
        /// out-of-range index returns without moving. The event fires only when the index changed
        /// and allowEvent is true.
        /// </summary>
        public void SetPage(int index, bool allowEvent = true) {
            var sendEvent = index != pageIndex && allowEvent;
            this.pageIndex = index;
            if(index < 0 || index > this.pagePositions.Count - 1) {
                return;
            }

            this.content.localPosition = this.pagePositions[index];
            this.velocity = Vector2.zero;
            this.isSnapToPage = false;

            if(sendEvent) {
                OnPageChanged();
            }
        }

        /// <summary>
        /// Ignores out-of-range indexes, then starts an eased move. The ScrollRect's velocity is
        /// zeroed so that its inertia does not also move the content, but a faster velocity carries
        /// over as SmoothDamp's starting speed.
        /// </summary>
        public void ScrollToPage(int index) {
            var sendEvent = index != pageIndex;
            if(index < 0 || index > this.pagePositions.Count - 1) {
                return;
            }
            this.pageIndex = index;

            this.isSnapToPage = true;
            this.targetPosition = this.pagePositions[this.pageIndex];
            if(Mathf.Abs(this.velocity.x) > Mathf.Abs(this.targetVelocity.x)) {
                this.targetVelocity = this.velocity;
            }

            this.velocity = Vector2.zero;

            if(sendEvent) {
                OnPageChanged();
            }
        }

        public void ScrollToNextPage() {
            ScrollToPage(pageIndex + 1);
        }

        public void ScrollToPreviousPage() {
            ScrollToPage(pageIndex - 1);
        }

        public void ScrollToFirstPage() {
            this.ScrollToPage(0);
        }

        public void ScrollToLastPage() {
            this.ScrollToPage(this.pagePositions.Count - 1);
        }

        /// <summary>
        /// Reinitializes until the first setup succeeds and whenever the viewport's transform
        /// changes, keeping the current page index.
        /// </summary>
        private void Update() {
            bool isViewPortChanged = this.initializeWorldToLocalMatrix != this.viewRect.worldToLocalMatrix;
            if(isInitialized == false || isViewPortChanged == true) {
                int pageIndex = this.pageIndex;
                this.Initialize(this.pageCount, this.pageIndex);
                this.SetPage(pageIndex, false);
            }

            if(isSnapToPage == false) {
                return;
            }

            float targetVelocityX = this.targetVelocity.x;
            Vector3 localPosition = this.content.localPosition;
            localPosition.x = Mathf.SmoothDamp(localPosition.x, this.targetPosition.x, ref targetVelocityX, snapSmoothTime);
            this.content.localPosition = localPosition;
            this.targetVelocity.x = targetVelocityX;

            // The snap ends once the SmoothDamp speed drops below 1 unit per second, and the
            // content is placed exactly on the page.
            if(Mathf.Abs(this.targetVelocity.x) < 1.0f) {
                this.content.localPosition = this.targetPosition;
                isSnapToPage = false;
            }
        }

        /// <summary>
        /// On a frame with a finished drag or a swipe, page selection replaces ScrollRect's
        /// LateUpdate, and both flags are then cleared.
        /// </summary>
        protected override void LateUpdate() {
            if(isDragEnded || isSwipe) {
                ProcessInputEnded();
                isDragEnded = isSwipe = false;
            } else {
                base.LateUpdate();
            }
        }

        public void OnDrag(DragEventData eventData) {
            switch(eventData.State) {
                case GestureState.Began:
                    ProcessBeginDrag(eventData.PointerEvent);
                    break;

                case GestureState.Ended:
                    ProcessEndDrag(eventData.PointerEvent);
                    break;

                case GestureState.Updated:
                    ProcessDrag(eventData.PointerEvent);
                    break;
            }
        }

        public void OnSwipe(SwipeEventData eventData) {
            if(isInteractive == false) {
                return;
            }

            isSwipe = true;
        }

        /// <summary>
        /// Unity's own pointer drag callbacks do nothing, so the content moves only through the
        /// gesture path in OnDrag(DragEventData).
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData) {
        }

        public override void OnEndDrag(PointerEventData eventData) {
        }

        public override void OnDrag(PointerEventData eventData) {
        }

        private void ProcessBeginDrag(PointerEventData eventData) {
            if(isInteractive == false) {
                return;
            }

            base.OnBeginDrag(eventData);

            this.isSnapToPage = false;

            this.isDragEnded = false;
            this.isSwipe = false;
        }

        private void ProcessEndDrag(PointerEventData eventData) {
            if(isInteractive == false) {
                return;
            }

            base.OnEndDrag(eventData);

            this.isDragEnded = true;
        }

        /// <summary>
        /// After the base drag moves the content, the page index follows as soon as the content
        /// reaches a neighbouring page's x. It goes to the next page when x drops to or below that
        /// page's x, and to the previous page when x rises to or above it, moving at most one page
        /// per call.
        /// </summary>
        private void ProcessDrag(PointerEventData eventData) {
            if(isInteractive == false) {
                return;
            }

            base.OnDrag(eventData);

            if(pageIndex + 1 < this.pagePositions.Count && this.content.localPosition.x <= this.pagePositions[pageIndex + 1].x) {
                pageIndex++;
                OnPageChanged();
                this.OnPageChangedWithGesture();
            } else if(pageIndex - 1 >= 0 && this.content.localPosition.x >= this.pagePositions[pageIndex - 1].x) {
                pageIndex--;
                this.OnPageChanged();
                this.OnPageChangedWithGesture();
            }
        }

        /// <summary>
        /// Returns without choosing a page when the content is at or beyond the x of the first or
        /// last page. A swipe moves one page along the velocity, where a negative x velocity means
        /// the next page; a swipe takes precedence over a drag end in the same frame.
        /// </summary>
        private void ProcessInputEnded() {
            if(this.content.localPosition.x >= this.pagePositions[0].x || this.content.localPosition.x <= this.pagePositions[this.pagePositions.Count - 1].x) {
                return;
            }

            if(isSwipe) {
                if(this.velocity.x < 0) {
                    ScrollToNextPage();
                } else {
                    ScrollToPreviousPage();
                }
                this.OnPageChangedWithGesture();
            } else if(isDragEnded) {
                // A drag end snaps to the nearest page. With pages at 0, -500 and -1000 and the
                // content at -700, the distances are 700, 200 and 300, so page 1 is chosen.
                int iPos = this.pageIndex;
                float min = float.MaxValue;

                for(int i = 0; i < this.pagePositions.Count; i++) {
                    var pagePosition = this.pagePositions[i];
                    var value = Mathf.Abs(content.localPosition.x - pagePosition.x);
                    if(Mathf.Abs(value) < min) {
                        min = value;
                        iPos = i;
                    }
                }

                ScrollToPage(iPos);
                this.OnPageChangedWithGesture();
            }
        }

        private void OnPageChanged() {
            var eventHandler = this.PageChangedEvent;
            if(eventHandler != null) {
                eventHandler(this, EventArgs.Empty);
            }
        }

        private void OnPageChangedWithGesture() {
            var eventHandler = this.PageChangedWithGestureEvent;
            if(eventHandler != null) {
                eventHandler(this, EventArgs.Empty);
            }
        }
    }
}
