/*
 * Wraps an embedded Chromium browser behind IWebView. Open creates a browser GameObject under the
 * WebViewBehaviour's transform, and Close destroys it. Open builds the UI and turns messages from
 * page script into OnReceivedMessageEvent. It ties the ready and loaded notifications to the
 * loading events, and only then sets the URL. After each load the browser is resized to the screen
 * minus the parent's edge insets. Between Close and the next Open the browser fields are null, so
 * navigation and script calls do nothing or return false.
 */
using System;
using ZenFulcrum.EmbeddedBrowser;
using Lorsavo.LorveVio.Core.Logger;
using UnityEngine;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine.UI;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;

namespace Lorsavo.LorveVio.Core.UI.WebView
{
    public class WebViewChromium : IWebView
    {
        private const string ConfigureZFBrowser = "configureZFBrowser()";
        private const string UniWebViewCanvasName = "UnityWebViewChromiumCanvas";
        private const string UniWebViewGameObjectName = "UnityWebViewChromium";
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        private int pageNumber;

        private CanvasScaler canvasScaler;
        private GameObject zfBrowserGo;
        private IBrowserUI zfBrowserUI;
        private RectTransform zfBrowserRectTransform;
        private Browser zfBrowser;

        #region IWebView implementation

        public bool IsOpened { get; private set; }

        public bool IsZoomEnabled { get; set; }

        public bool IsToolbarEnabled { get; set; }

        /// <summary>
        /// Each event starts with an empty delegate, so the private On... helpers can invoke them
        /// without a null check.
        /// </summary>
        public event EventHandler OpenedEventHandler = delegate { };

        public event EventHandler ClosedEventHandler = delegate { };

        public event EventHandler LoadingStartedEvent = delegate { };

        public event EventHandler LoadingFinishedEvent = delegate { };

        public event EventHandler<EvalJavaScriptEventArgs> EvalJavaScriptFinishedEvent = delegate { };

        public event EventHandler<MessageEventArgs> OnReceivedMessageEvent = delegate { };

        private WebViewBehaviour parent;
        private IUnityProvider unityProvider;
        private IRepository repository;

        #endregion

        /// <summary>
        /// Reads the WebViewBehaviour from the given transform. Its EdgeInsets drive CalcSize, and
        /// its transform becomes the browser's parent. No browser exists until Open.
        /// </summary>
        public WebViewChromium(IUnityProvider unityProvider, IRepository repository, Transform parent)
        {
            this.unityProvider = unityProvider;
            this.repository = repository;
            this.parent = parent.GetComponent<WebViewBehaviour>();

            IsToolbarEnabled = true;
        }

        /// <summary>
        /// Runs the script in the page and, once the promise resolves, raises
        /// EvalJavaScriptFinishedEvent with the result cast to string. Failures are only logged.
        /// Before Open or after Close the call does nothing.
        /// </summary>
        public void EvaluatingJavaScript(string js)
        {
            if (zfBrowser == null)
            {
                return;
            }

            zfBrowser.EvalJS(js, "scripted command").Then(result =>
            {
                OnEvalJavaScriptFinished((string)result);
            }).Catch(err =>
            {
                Log.ErrorFormat("ERROR calling {0}: {1}", js, err);
            });
        }

        public void SetEdgeInset(int top, int left, int bottom, int right)
        {
        }

        public void SetBackgroundColor(Color c)
        {
            if (zfBrowser != null)
            {
                zfBrowser.backgroundColor = c;
            }
        }

        /// <summary>
        /// Callbacks are registered before Url is assigned. OpenedEventHandler fires right away,
        /// before the page has loaded.
        /// </summary>
        public void Open(string url)
        {
            IsOpened = true;
            CreateBrowserUI();

            // Page script can call zfBrowserNotify(text). Only the first argument is read; it is
            // wrapped as a UniWebViewMessage and handed to OnReceivedMessageEvent subscribers.
            zfBrowser.RegisterFunction("zfBrowserNotify", delegate(JSONNode args)
            {
                var message = new UniWebViewMessage((string)args[0]);
                OnReceivedMessage(message);
            });

            zfBrowser.WhenReady(delegate
            {
                OnLoadingStartedEvent();
            });

            zfBrowser.WhenLoaded(delegate
            {
                OnLoadingFinishedEvent();
                // Need to recalculate after page loaded as WebView size is affected
                CalcSize();

                //on retina screens Chrome scales 2x and we should make adjustment
                if (Screen.currentResolution.width > this.canvasScaler.referenceResolution.x)
                {
                    // For example, a screen 2560 pixels wide against a 1280 reference width takes
                    // this branch. At or below the reference width the zoom is left unchanged.
                    zfBrowser.Zoom = 4.0f;
                }
            });

            zfBrowser.Url = url;
            OnOpenedEvent();

            Log.Info("Open WebView with the url: " + url);
        }

        /// <summary>
        /// Example: a 1080x1920 screen with top inset 100, bottom 50 and no side insets gives
        /// 1080x1770. Fractional pixels are truncated by the int cast.
        /// </summary>
        private void CalcSize()
        {
            var size = new Vector2(Screen.width, Screen.height);
            size.x -= (parent.EdgeInsets.left + parent.EdgeInsets.right);
            size.y -= (parent.EdgeInsets.top + parent.EdgeInsets.bottom);
            zfBrowser.Resize((int)size.x, (int)size.y);
        }

        /// <summary>
        /// Raises ClosedEventHandler while the fields are still set, then drops the references and
        /// destroys the browser object. A second call returns at once because zfBrowser is already
        /// null.
        /// </summary>
        public void Close()
        {
            if (zfBrowser == null)
            {
                return;
            }

            IsOpened = false;
            OnClosedEvent();
            zfBrowserUI = null;
            zfBrowserRectTransform = null;
            zfBrowser = null;
            canvasScaler = null;
            GameObject.Destroy(zfBrowserGo);
        }

        public void SetPage(int pageNumber)
        {
            Log.Warn("SetPage not supported");
        }

        public void GoBack()
        {
            if (zfBrowser != null)
            {
                zfBrowser.GoBack();
            }
        }

        public bool CanGoBack()
        {
            return zfBrowser != null && zfBrowser.CanGoBack;
        }

        public void GoForward()
        {
            if (zfBrowser != null)
            {
                zfBrowser.GoForward();
            }
        }

        public bool CanGoForward()
        {
            return zfBrowser != null && zfBrowser.CanGoForward;
        }

        /// <summary>
        /// Anchors 0 to 1 with a zero size delta stretch the browser over the parent's rect. Unit
        /// scale and zero position undo any offset from reparenting.
        /// </summary>
        private void CreateBrowserUI()
        {
            zfBrowserGo = new GameObject();
            zfBrowserGo.name = UniWebViewGameObjectName;
            zfBrowserGo.transform.parent = parent.transform;
            
            zfBrowser = zfBrowserGo.AddComponent<Browser>();
            zfBrowserUI = zfBrowserGo.AddComponent<GUIBrowserUI>();

            zfBrowserRectTransform = zfBrowserGo.GetComponent<RectTransform>();
            zfBrowserRectTransform.localScale = Vector3.one;
            zfBrowserRectTransform.localPosition = Vector3.zero;
            zfBrowserRectTransform.anchorMin = Vector2.zero;
            zfBrowserRectTransform.anchorMax = Vector2.one;
            zfBrowserRectTransform.sizeDelta = Vector2.zero;

            // GetComponentsInParent searches from this object upward, inactive objects included,
            // so [0] is the nearest CanvasScaler. One must exist on the parent chain or the index
            // throws.
            canvasScaler = zfBrowserGo.GetComponentsInParent<CanvasScaler>(true)[0];
        }

        private void OnOpenedEvent()
        {
            OpenedEventHandler(this, new EventArgs());
        }

        private void OnClosedEvent()
        {
            ClosedEventHandler(this, new EventArgs());
        }

        private void OnLoadingStartedEvent()
        {
            LoadingStartedEvent(this, new EventArgs());
        }

        private void OnLoadingFinishedEvent()
        {
            LoadingFinishedEvent(this, new EventArgs());
        }

        private void OnEvalJavaScriptFinished(string result)
        {
            EvalJavaScriptFinishedEvent(this, new EvalJavaScriptEventArgs(result));
        }

        private void OnReceivedMessage(UniWebViewMessage message)
        {
            OnReceivedMessageEvent(this, new MessageEventArgs(message));
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(UniWebViewMessage message)
        {
            this.message = message;
        }

        public UniWebViewMessage message { get; internal set; }
    }
}
