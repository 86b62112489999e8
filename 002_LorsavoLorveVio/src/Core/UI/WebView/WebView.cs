/*
 * Wraps one UniWebView component, which Open creates on a new child game object and Close
 * destroys, and re-raises its load, close, JavaScript and message callbacks as .NET events. Open
 * reads the zoom and toolbar flags and the stored page number, so SetPage and those properties
 * must be set before it; insets set while closed are dropped. Both Close and the native
 * should-close callback go through HandleWebViewClose, which clears IsOpened, raises
 * ClosedEventHandler and detaches the callbacks. Urls ending in ".pdf" are rewritten to a bundled
 * pdf.js viewer page.
 */
using System;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using System.Text;

namespace Lorsavo.LorveVio.Core.UI.WebView
{
    public class WebView : IWebView
    {
        /// <summary>
        /// Name given to the child game object that each Open creates to hold the UniWebView
        /// component.
        /// </summary>
        private const string UniWebViewGameObjectName = "UnityWebView";

        public event EventHandler OpenedEventHandler;
        public event EventHandler ClosedEventHandler;
        public event EventHandler LoadingStartedEvent;
        public event EventHandler LoadingFinishedEvent;
        public event EventHandler<EvalJavaScriptEventArgs> EvalJavaScriptFinishedEvent;
        public event EventHandler<MessageEventArgs> OnReceivedMessageEvent;

        /// <summary>
        /// Page stored by SetPage; Open reads it twice: as the pdf viewer's pagenbr parameter and
        /// as the number of GoForward calls.
        /// </summary>
        private int pageNumber;
        /// <summary>
        /// Null until the first Open and again after a successful Close; most public methods do
        /// nothing while it is null.
        /// </summary>
        private UniWebView uniWebView;
        private IUnityProvider unityProvider;
        private IRepository repository;
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        public WebView(IUnityProvider unityProvider, IRepository repository)
        {
            this.unityProvider = unityProvider;
            this.repository = repository;
            // The toolbar is on by default; zoom stays false until set.
            IsToolbarEnabled = true;
        }

        public bool IsOpened { get; private set; }
        public bool IsZoomEnabled { get; set; }
        public bool IsToolbarEnabled { get; set; }

        public void SetEdgeInset(int top, int left, int bottom, int right)
        {
            // Ratios convert values given in Screen pixels into UniWebViewHelper's screen size,
            // truncating; e.g. helper width 360 on a 1080-pixel Screen turns left 90 into (int)(90
            // * 0.333) = 30.
            var widthRatio = (float)UniWebViewHelper.screenWidth / (float)Screen.width;
            var heightRatio = (float)UniWebViewHelper.screenHeight / (float)Screen.height;

            var insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
            insets.top = (int)(top * heightRatio);
            insets.left = (int)(left * widthRatio);
            insets.bottom = (int)(bottom * heightRatio);
            insets.right = (int)(right * widthRatio);

            // Must update the insets if WebView is opened, otherwise this will have no effect.
            if (IsOpened)
            {
                uniWebView.insets = insets;
            }
        }

        public void SetBackgroundColor(Color c)
        {
            // Before Open the colour is ignored; WebViewBehaviour keeps it and applies it again
            // after opening.
            if (uniWebView != null)
            {
                uniWebView.SetBackgroundColor(c);
            }
        }

        public void Open(string url)
        {
            IsOpened = true;

            var webViewGameObject = unityProvider.CreateChild(UniWebViewGameObjectName);
            uniWebView = webViewGameObject.AddComponent<UniWebView>();

            // These handlers are detached again in HandleWebViewClose.
            uniWebView.OnLoadComplete += HandleLoadComplete;
            uniWebView.OnLoadBegin += HandleLoadBeginEvent;
            uniWebView.OnWebViewShouldClose += HandleWebViewClose;
            uniWebView.OnEvalJavaScriptFinished += HandleEvalJavaScriptFinished;
            uniWebView.OnReceivedMessage += HandleOnReceivedMessage;

            // PrepareUrl reads pageNumber, so SetPage has to be called before Open for a pdf to
            // start on that page.
            uniWebView.url = PrepareUrl(url);
            uniWebView.zoomEnable = IsZoomEnabled;
            uniWebView.SetShowSpinnerWhenLoading(true);
            uniWebView.toolBarShow = IsToolbarEnabled; 
            uniWebView.Load();
            uniWebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);

            if (IsToolbarEnabled)
            {
                uniWebView.ShowToolBar(true);
            }

            // Steps the history forward once per page, e.g. pageNumber 3 gives three GoForward
            // calls; zero or negative skips the loop.
            if (pageNumber > 0)
            {
                for (var i = 0 ; i < pageNumber; i++)
                {
                    uniWebView.GoForward();
                }
            }

            // Raised right after the load has been started, not when it finishes;
            // LoadingFinishedEvent marks a successful finish.
            OnOpenedEvent();

            Log.Info("Open WebView with the url: " + uniWebView.url);
        }

        public void Close()
        {
            if (uniWebView == null)
            {
                return;
            }

            uniWebView.HideToolBar(true);
            // Clears IsOpened, raises ClosedEventHandler and detaches callbacks; the game object
            // is destroyed only when the handler confirms the view is the current one.
            var webViewClosed = HandleWebViewClose(uniWebView);
            if (webViewClosed)
            {
                var webViewGameObject = uniWebView.gameObject;
                // The field is cleared before Destroy so later calls see null and return early.
                uniWebView = null;
                UnityEngine.Object.Destroy(webViewGameObject);
            }
        }

        public void EvaluatingJavaScript(string js)
        {
            if (uniWebView == null)
            {
                return;
            }

            uniWebView.EvaluatingJavaScript(js);
        }

        public void SetPage(int pageNumber)
        {
            this.pageNumber = pageNumber;
        }

        public void GoBack()
        {
            if (uniWebView != null)
            {
                uniWebView.GoBack();
            } 
        }

        public bool CanGoBack()
        {
            return uniWebView != null && uniWebView.CanGoBack();
        }

        public void GoForward()
        {
            if (uniWebView != null)
            {
                uniWebView.GoForward();
            } 
        }

        public bool CanGoForward()
        {
            return uniWebView != null && uniWebView.CanGoForward();
        }

        private void HandleEvalJavaScriptFinished(UniWebView webView, string result)
        {
            OnEvalJavaScriptFinished(result);
        }

        private void HandleOnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            OnReceivedMessage(message);
        }

        private void HandleLoadComplete(UniWebView webView, bool success, string errorMessage)
        {
            // A failed load is only logged, so LoadingFinishedEvent listeners hear nothing for it.
            if (!success)
            {
                Log.ErrorFormat("Can not load UniWebView with the URL: '{0}'. Error message is: {1}", webView.currentUrl, errorMessage);
                return;
            }

            OnLoadingFinishedEvent();
        }

        private void HandleLoadBeginEvent(UniWebView webView, string loadingUrl)
        {
            OnLoadingStartedEvent();
        }

        /// <summary>
        /// Shared by Close and the native should-close callback; the result says whether the passed
        /// view is the one this wrapper holds, while IsOpened, the close event and detaching happen
        /// either way.
        /// </summary>
        private bool HandleWebViewClose(UniWebView webView)
        {
            IsOpened = false;
            OnClosedEvent();

            uniWebView.OnLoadComplete -= HandleLoadComplete;
            uniWebView.OnLoadBegin -= HandleLoadBeginEvent;
            uniWebView.OnWebViewShouldClose -= HandleWebViewClose;
            uniWebView.OnEvalJavaScriptFinished -= HandleEvalJavaScriptFinished;
            uniWebView.OnReceivedMessage -= HandleOnReceivedMessage;

            if (uniWebView != webView)
            {
                Log.Error("Can not close and destroy the UniWebView");
                return false;
            }

            return true;
        }

        private void OnOpenedEvent()
        {
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call if a subscriber leaves; the other raisers follow the same pattern.
            var handler = OpenedEventHandler;

            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void OnClosedEvent()
        {
            var handler = ClosedEventHandler;

            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void OnLoadingStartedEvent()
        {
            var handler = LoadingStartedEvent;

            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void OnLoadingFinishedEvent()
        {
            var handler = LoadingFinishedEvent;

            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void OnEvalJavaScriptFinished(string result)
        {
            var handler = EvalJavaScriptFinishedEvent;

            if (handler != null)
            {
                handler(this, new EvalJavaScriptEventArgs(result));
            }
        }

        private void OnReceivedMessage(UniWebViewMessage message)
        {
            var handler = OnReceivedMessageEvent;

            if (handler != null)
            {
                handler(this, new MessageEventArgs(message));
            }
        }

        private string PrepareUrl(string url)
        {
            if (url.ToLower().EndsWith(".pdf"))
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("file:///android_asset/");
                sb.Append("Lorsavo.LorveVio.Core/External3rdParty/pdfjs/index.html");
                sb.Append("?file=");
                sb.Append(Uri.EscapeDataString(url));
                sb.Append("&pagenbr=");
                sb.Append(pageNumber);

                url = sb.ToString();
            }
            return url;
        }
    }
}
