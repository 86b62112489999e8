/*
 * Exercises two horizontal pagers fed with hand-built drag and swipe events. SnapScrollRect sits
 * over a 100-wide view with a 300-wide content of three pages, and the tests check content
 * position and current page after SetPage, the next and previous calls, drags that end between
 * pages, swipes and a view that is not interactive. PageChangedEvent and
 * PageChangedWithGestureEvent are logged to tell page changes made by calls from changes made by
 * gestures. HorizontalGallery is built from a GalleryConfig of three text pages registered with
 * the ConfigProvider and is checked for flicks, pans, the three-tenths threshold and a touch
 * controller on another object.
 */
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Serialization;
using Lorsavo.LorveVio.Experience.PageGallery;
using Lorsavo.LorveVio.Tests.Start;
using UnityEngine.UI;
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.UI;
using Lorsavo.LorveVio.Core.UI.Gallery;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Lorsavo.LorveVio.Tests.UI
{
    public class GalleryTests : StartTest
    {
        /// <summary>
        /// A drag event at height 50 with position x and horizontal delta; State tells the receiver
        /// whether the gesture began, moved or ended.
        /// </summary>
        static DragEventData Drag(GestureState state, float x, float deltaX = 0f)
        {
            var pointer = new PointerEventData(null) { position = new Vector2(x, 50f), delta = new Vector2(deltaX, 0f) };
            return new DragEventData(null) { State = state, PointerEvent = pointer };
        }

        /// <summary>
        /// A RectTransform 100 high with the given width and pivot, parented without keeping its
        /// world position.
        /// </summary>
        static RectTransform Rect(string name, Transform parent, float width, Vector2 pivot)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(width, 100f);
            rect.pivot = pivot;
            return rect;
        }

        // A view 100 wide over a content of three pages (300 wide): the pages are at x 0, -100, -200.
        SnapScrollRect SnapView(List<string> events)
        {
            // The view stays inactive until its fields and handlers are set, so it starts with
            // three pages and both handlers attached.
            var go = new GameObject("View", typeof(RectTransform));
            go.SetActive(false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 100f);
            ((RectTransform)go.transform).pivot = new Vector2(0f, 0.5f);
            var snap = go.AddComponent<SnapScrollRect>();
            snap.content = Rect("Content", go.transform, 300f, new Vector2(0f, 0.5f));
            Host.SetSerializedFields(snap, "pageCount", 3);
            // PageChangedEvent fires on every page change, while the expected lists show
            // PageChangedWithGestureEvent only after a drag turned the page.
            snap.PageChangedEvent += (sender, e) => events.Add("page " + snap.CurrentPageIndex);
            snap.PageChangedWithGestureEvent += (sender, e) => events.Add("gesture " + snap.CurrentPageIndex);
            go.SetActive(true);
            Host.Step();
            return snap;
        }

        /// <summary>
        /// Drags from x 50 by distance, optionally swipes before release, then steps 120 frames so
        /// the snap animation finishes.
        /// </summary>
        void DragBy(SnapScrollRect snap, float distance, bool swipe = false)
        {
            snap.OnDrag(Drag(GestureState.Began, 50f));
            Host.Step();
            snap.OnDrag(Drag(GestureState.Updated, 50f + distance));
            Host.Step();
            if (swipe)
            {
                snap.OnSwipe(new SwipeEventData(null));
            }
            snap.OnDrag(Drag(GestureState.Ended, 50f + distance));
            Host.Step(120);
        }

        [Fact]
        public void TheSnapViewSnapsToTheNearestPageOnDragEndAndToSetPages()
        {
            var events = new List<string>();
            var snap = SnapView(events);

            // SetPage moves at once with no frames stepped, while ScrollToPreviousPage animates
            // and needs the steps.
            snap.SetPage(2);
            Assert.Equal(-200f, snap.content.localPosition.x);
            snap.ScrollToPreviousPage();
            Host.Step(120);
            Assert.Equal(-100f, snap.content.localPosition.x);
            // From -100, a drag of -70 rests at -170, which is nearest -200, so page 2 follows
            // with a gesture event after the page event.
            DragBy(snap, -70f);

            Assert.Equal(-200f, snap.content.localPosition.x);
            Assert.Equal(new[] { "page 2", "page 1", "page 2", "gesture 2" }, events);
        }

        [Fact]
        public void ADragEndKeepsTheNearestPageASwipeTurnsItAndADragPastAPageTurnsAtOnce()
        {
            var events = new List<string>();
            var snap = SnapView(events);

            // A drag of -30 rests nearest 0, so page 0 stays.
            DragBy(snap, -30f);
            Assert.Equal(0, snap.CurrentPageIndex);
            Assert.Equal(0f, snap.content.localPosition.x);

            // The same distance with a swipe turns to page 1.
            DragBy(snap, -30f, true);
            Assert.Equal(1, snap.CurrentPageIndex);
            Assert.Equal(-100f, snap.content.localPosition.x);

            // No frames are stepped: from page 1 at -100, a drag of -110 passes page 2's position
            // at -200, and the index changes during the drag.
            snap.OnDrag(Drag(GestureState.Began, 50f));
            snap.OnDrag(Drag(GestureState.Updated, -60f));
            Assert.Equal(2, snap.CurrentPageIndex);
        }

        [Fact]
        public void TheSnapViewStaysOnItsLastPageAtTheEndAndIgnoresASwipeWhileNotInteractive()
        {
            var events = new List<string>();
            var snap = SnapView(events);

            snap.SetPage(2);
            // There is no page 3, so next from the last page keeps index 2.
            snap.ScrollToNextPage();
            Assert.Equal(2, snap.CurrentPageIndex);
            snap.ScrollToPreviousPage();
            Host.Step(120);
            Assert.Equal(-100f, snap.content.localPosition.x);

            // With IsInteractive false the swipe is ignored and the view stays on page 1.
            snap.IsInteractive = false;
            snap.OnSwipe(new SwipeEventData(null));
            Host.Step(120);
            Assert.Equal(1, snap.CurrentPageIndex);
            Assert.Equal(-100f, snap.content.localPosition.x);
        }

        // A gallery 200 wide of three pages of one text each; its touch controller gets the gestures.
        HorizontalGallery Gallery(List<string> events, TouchInputController touchController = null)
        {
            // Loads the one-scene app and writes three text files, page0 to page2, into the
            // repository, with one TextElement per page.
            Start("apps/one-scene.xml");
            Directory.CreateDirectory(Repo("texts"));
            var config = new GalleryConfig();
            for (int i = 0; i < 3; i++)
            {
                File.WriteAllText(Repo("texts/page" + i + ".txt"), "Page " + i);
                var page = new Page();
                page.Elements.Add(new TextElement { TextId = "texts/page" + i + ".txt" });
                config.Pages.Add(page);
            }
            var go = new GameObject("Gallery", typeof(RectTransform));
            go.SetActive(false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 100f);
            // A controller is added on the gallery's object only when none is given; the given
            // one, or null, goes into the touchController field.
            if (touchController == null) go.AddComponent<TouchInputController>();
            var provider = go.AddComponent<GalleryPageProvider>();
            Host.SetSerializedFields(provider, "pageLayoutBuilder", go.AddComponent<VerticalPageLayoutBuilder>());
            var gallery = go.AddComponent<HorizontalGallery>();
            // A spacing of 10 in a 200-wide window places neighbouring pages 210 apart.
            Host.SetSerializedFields(gallery, "transitionCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), "transitionDuration", 0.3f, "pageSpacing", 10f, "touchController", touchController);
            gallery.CurrentElementChange += (sender, e) => events.Add("change " + e.CurrentElementNumber);
            gallery.CurrentElementWasSet += (sender, e) => events.Add("set " + e.CurrentElementNumber);
            // The config is registered for the gallery object before activation, and three frames
            // follow so the pages are built.
            IoCContainer.Instance.Resolve<ConfigProvider>().RegisterConfig(go, config);
            go.SetActive(true);
            Host.Step(3);
            return gallery;
        }

        static string Text(RectTransform page)
        {
            return page.GetComponentInChildren<Text>(true).text;
        }

        /// <summary>
        /// Drags from x 100, holds 20 frames before the move (longer than the 5-frame hold of the
        /// flick-time case), then steps 60 frames to settle.
        /// </summary>
        void Pan(HorizontalGallery gallery, float distance)
        {
            gallery.TouchInputController.OnDrag(Drag(GestureState.Began, 100f));
            Host.Step(20);
            gallery.TouchInputController.OnDrag(Drag(GestureState.Updated, 100f + distance, distance));
            Host.Step();
            gallery.TouchInputController.OnDrag(Drag(GestureState.Ended, 100f + distance));
            Host.Step(60);
        }

        [Fact]
        public void TheGalleryMovesToTheNextElementOnAFlickAndBackOnAPan()
        {
            var events = new List<string>();
            var gallery = Gallery(events);
            Assert.Equal("Page 0", Text(gallery.CurrentElement));
            var first = gallery.CurrentElement;

            // A swipe of -120 moves to element 1, and the former page ends at -210, one window
            // plus the spacing to the left.
            gallery.TouchInputController.OnSwipe(new SwipeEventData(null) { Distance = new Vector2(-120f, 0f) });
            Host.Step(60);
            Assert.Equal(1, gallery.CurrentElementNumber);
            Assert.Equal("Page 1", Text(gallery.CurrentElement));
            Assert.Equal(-210f, first.anchoredPosition.x);

            // 70 of 200 is 0.35 of the window, above three tenths, so the pan returns to element
            // 0.
            Pan(gallery, 70f);
            Assert.Equal(0, gallery.CurrentElementNumber);
            // Two 'set 0' come at start, then each move gives 'change' followed by 'set' with the
            // new number.
            Assert.Equal(new[] { "set 0", "set 0", "change 1", "set 1", "change 0", "set 0" }, events);
        }

        [Fact]
        public void TheGalleryKeepsATouchControllerSetOnAnotherObject()
        {
            var events = new List<string>();
            var controller = new GameObject("Touch", typeof(RectTransform)).AddComponent<TouchInputController>();
            var gallery = Gallery(events, controller);
            Assert.Same(controller, gallery.TouchInputController);

            // Swiping the outside controller moves the gallery, which shows that the gallery
            // listens to that controller.
            controller.OnSwipe(new SwipeEventData(null) { Distance = new Vector2(-120f, 0f) });
            Host.Step(60);
            Assert.Equal(1, gallery.CurrentElementNumber);
        }

        [Fact]
        public void APanShorterThanThreeTenthsOfTheWindowOrWithinTheFlickTimeKeepsTheElement()
        {
            var events = new List<string>();
            var gallery = Gallery(events);

            // 50 of 200 is 0.25, under three tenths, so the element stays and springs back to 0.
            Pan(gallery, -50f);
            Assert.Equal(0, gallery.CurrentElementNumber);
            Assert.Equal(0f, gallery.CurrentElement.anchoredPosition.x);

            // Only 5 frames after Began, a move of -80 leaves the page where it was.
            gallery.TouchInputController.OnDrag(Drag(GestureState.Began, 100f));
            Host.Step(5);
            gallery.TouchInputController.OnDrag(Drag(GestureState.Updated, 20f, -80f));
            Host.Step();
            Assert.Equal(0f, gallery.CurrentElement.anchoredPosition.x);

            // 70 of 200 after the full hold passes the threshold and turns to element 1.
            Pan(gallery, -70f);
            Assert.Equal(1, gallery.CurrentElementNumber);
        }
    }
}
