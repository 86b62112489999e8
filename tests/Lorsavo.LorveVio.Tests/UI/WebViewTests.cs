/*
 * Tests the web view layer: a behaviour that opens repository PDFs in a bundled viewer at a page
 * number and forwards insets, colour, script results and closing; inset rects converted to screen
 * pixels; a Chromium-based view sized to the screen minus its parent's insets, which passes page
 * messages and script results on as events; and a simple view and document opener that hand URLs
 * and document copies to Application.OpenURL. The fake web views' static HostJavaScript hooks
 * stand in for page scripts and are reset after each test.
 */
using System;
using System.IO;
using System.Reflection;
using Lorsavo.LorveVio.Core.Events;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UI.WebView;
using ApplicationUtil = Lorsavo.LorveVio.Core.Utils.ApplicationUtil;
using Lorsavo.LorveVio.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Lorsavo.LorveVio.Tests.UI
{
    public class WebViewTests : StartTest
    {
        public override void Dispose()
        {
            // The script hooks are static, so they are cleared before teardown so that one test's
            // fake page scripts cannot answer for the next.
            UniWebView.HostJavaScript = null;
            Browser.HostJavaScript = null;
            base.Dispose();
        }

        internal static void Set(object target, string field, object value)
        {
            // The field is looked up only among the target type's own non-public instance fields;
            // a missing name makes GetField return null and the call throw.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void TheBehaviourOpensARepositoryPageAtItsPageNumberSetsItUpEvaluatesAndClosesThenOpensAUrl()
        {
            Start("apps/one-scene.xml");
            Directory.CreateDirectory(Repo("docs"));
            File.WriteAllText(Repo("docs/manual.pdf"), "%PDF-1.4");
            var web = new GameObject("Web").AddComponent<WebViewBehaviour>();
            var action = new WebViewAction();
            Set(action, "webViewBehaviour", web);
            Set(action, "pageResourceId", "docs/manual.pdf");
            Set(action, "pageNumber", 3);
            string result = null;
            bool closed = false;
            web.EvalJavaScriptFinishedEvent += (sender, e) => result = e.result;
            web.OnCloseEvent += (sender, e) => closed = true;

            action.Invoke();
            var view = UnityEngine.Object.FindObjectOfType<UniWebView>();
            // The PDF opens in the bundled pdf.js viewer, with the repository file's URL escaped
            // as the file query value and the action's page number passed as pagenbr.
            Assert.Equal("file:///android_asset/Lorsavo.LorveVio.Core/External3rdParty/pdfjs/index.html?file="
                + Uri.EscapeDataString(LocalUrlBuilder.GetFileUrl(Repo("docs/manual.pdf"))) + "&pagenbr=3", view.url);
            web.SetInsets(10, 20, 30, 40);
            web.SetBackgroundColor(Color.red);
            UniWebView.HostJavaScript = script => script == "document.title" ? "Manual" : null;
            web.EvaluatingJavaScript("document.title");
            // SetInsets takes top, left, bottom, right in that order, as the mapping from 10, 20,
            // 30, 40 shows.
            Assert.Equal(new[] { 10, 20, 30, 40 }, new[] { view.insets.top, view.insets.left, view.insets.bottom, view.insets.right });
            Assert.Equal(Color.red, view.backgroundColor);
            Assert.Equal("Manual", result);

            web.CloseWebView();
            // The close event and the destruction of the view are checked only after a frame has
            // passed.
            Host.Step();
            Assert.True(closed);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UniWebView>());

            // A new view is created for the URL after the previous one was closed.
            web.LoadWebView("https://example.org/notes");
            Assert.Equal("https://example.org/notes", UnityEngine.Object.FindObjectOfType<UniWebView>().url);
        }

        [Fact]
        public void TheInsetsAreTheScreenSizesOfTheInsetRectsAndFollowTheOpening()
        {
            Start("apps/one-scene.xml");
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            // The canvas scale of 2 turns the 50-high top rect into 100 pixels and the 40-wide
            // left rect into 80. Bottom and right have no rects, so they stay 0.
            canvas.transform.localScale = new Vector3(2f, 2f, 1f);
            var top = new GameObject("Top", typeof(RectTransform)).GetComponent<RectTransform>();
            var left = new GameObject("Left", typeof(RectTransform)).GetComponent<RectTransform>();
            top.SetParent(canvas.transform, false);
            left.SetParent(canvas.transform, false);
            top.sizeDelta = new Vector2(300f, 50f);
            left.sizeDelta = new Vector2(40f, 10f);
            var go = new GameObject("Web");
            go.SetActive(false);
            var insets = go.AddComponent<WebViewInsetsBehaviour>();
            Host.SetSerializedFields(insets, "topInsetRect", top, "leftInsetRect", left);
            go.SetActive(true);

            // The insets are read when the view opens, so the rects' sizes at that moment decide
            // them.
            go.GetComponent<WebViewBehaviour>().LoadWebView("https://example.org/");

            var view = UnityEngine.Object.FindObjectOfType<UniWebView>();
            Assert.Equal(new[] { 100, 80, 0, 0 }, new[] { view.insets.top, view.insets.left, view.insets.bottom, view.insets.right });
        }

        [Fact]
        public void TheChromiumViewOpensItsPageSizedWithinTheInsetsAndPassesMessagesAndResults()
        {
            Host.SetScreenSize(1024, 768);
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(CanvasScaler));
            var parent = new GameObject("Web", typeof(RectTransform));
            parent.transform.SetParent(canvas.transform, false);
            // The insets top 100, left 0, bottom 68, right 24 leave a browser of 1024 - 0 - 24 =
            // 1000 by 768 - 100 - 68 = 600 on the 1024 x 768 screen.
            parent.AddComponent<WebViewBehaviour>().SetInsets(100, 0, 68, 24);
            var chromium = new WebViewChromium(null, null, parent.transform);
            bool loaded = false;
            string message = null, result = null;
            chromium.LoadingFinishedEvent += (sender, e) => loaded = true;
            chromium.OnReceivedMessageEvent += (sender, e) => message = e.message.path;
            chromium.EvalJavaScriptFinishedEvent += (sender, e) => result = e.result;

            chromium.Open("https://example.org/");
            Host.Step();
            var browser = UnityEngine.Object.FindObjectOfType<Browser>();
            browser.HostCallFunction("zfBrowserNotify", "uniwebview://angularready");
            // The hook answers "ok" to any script; it is installed only after the page has opened.
            Browser.HostJavaScript = script => "ok";
            chromium.EvaluatingJavaScript("go()");

            Assert.True(loaded);
            Assert.Equal("https://example.org/", browser.Url);
            Assert.Equal(new Vector2(1000f, 600f), browser.Size);
            Assert.Equal("angularready", message);
            Assert.Equal("ok", result);
        }

        [Fact]
        public void TheSimpleViewOpensItsPageInTheBrowserAndAppOpensABundledDocumentFromACopy()
        {
            Start("apps/one-scene.xml");
            Directory.CreateDirectory(Repo("docs"));
            File.WriteAllText(Repo("docs/manual.pdf"), "%PDF-1.4");
            bool opened = false, closed = false;
            var simple = new SimpleWebView();
            simple.OpenedEventHandler += (sender, e) => opened = true;
            // closed becomes true only if the opened event fired before the closed one.
            simple.ClosedEventHandler += (sender, e) => closed = opened;

            simple.Open("https://example.org/");
            ApplicationUtil.OpenDocument("repo/docs/manual.pdf", IoCContainer.Instance.Resolve<IRepository>());

            // The document is opened from a copy under the temporary cache path that keeps its
            // repository-relative path, with backslashes turned into forward slashes in the URL.
            string copy = Path.Combine(Application.temporaryCachePath, "docs/manual.pdf");
            Assert.True(closed);
            Assert.Contains("Application.OpenURL: https://example.org/", log);
            Assert.Equal("%PDF-1.4", File.ReadAllText(copy));
            Assert.Contains("Application.OpenURL: " + copy.Replace('\\', '/'), log);
        }
    }
}
