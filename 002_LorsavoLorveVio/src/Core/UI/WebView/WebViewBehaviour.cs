/*
 * Unity component that owns one IWebView, created on Awake after dependency injection, and
 * forwards its close, JavaScript result and message events to its own subscribers. LoadWebView
 * resolves a resource id to a url and opens it. The inspector's zoom and toolbar flags are copied
 * once at initialization, while insets and colour are applied again after every open because the
 * wrapper keeps neither while closed. SetPage belongs before LoadWebView. Disabling the component
 * closes the view.
 */
using System;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UI.WebView
{
    public class WebViewBehaviour : MonoBehaviourWithLogger
    {
        public event EventHandler<EvalJavaScriptEventArgs> EvalJavaScriptFinishedEvent;
        public event EventHandler<MessageEventArgs> MessageReceivedEvent;
        public event EventHandler OnCloseEvent;

        // Set by Unity Component
        [SerializeField]
        private bool isToolbarEnabled = true;
        [SerializeField]
        private bool isZoomEnabled;
        /// <summary>
        /// Given in Screen pixels; kept here so each later open can apply them again.
        /// </summary>
        [SerializeField]
        private UniWebViewEdgeInsets edgeInsets;
        [SerializeField]
        private Color color;

        // Set in Code
        private BrowserType browserType = BrowserType.Unknown;

        private IWebView webView;
        
        [Inject]
        protected IUnityProvider unityProvider;

        [Inject]
        protected IRepository repository;

        public IWebView WebView
        {
            get
            {
                return webView;
            }
        }

        public BrowserType BrowserType
        {
            get
            {
                return browserType;
            }
        }

        public UniWebViewEdgeInsets EdgeInsets
        {
            get
            {
                return edgeInsets;
            }
        }

        /// <summary>
        /// Called from Awake and may be called again; only the first call, before injection has
        /// filled unityProvider, does any work.
        /// </summary>
        public void Initialize()
        {
            // Prevent to much initialization
            if (unityProvider != null)
            {
                return;
            }

            // Fills the [Inject] fields, which CreateWebView then hands to the wrapper.
            IoCContainer.Instance.BuildUp(this);

            webView = CreateWebView();
            webView.IsZoomEnabled = isZoomEnabled;
            webView.IsToolbarEnabled = isToolbarEnabled;

            // The guard above keeps these subscriptions from being added twice, so each wrapper
            // event is forwarded once.
            webView.EvalJavaScriptFinishedEvent += HandleEvalJavaScriptFinished;
            webView.OnReceivedMessageEvent += HandleOnReceivedMessage;
            webView.ClosedEventHandler += HandleCloseEvent;
        }

        /// <summary>
        /// Stores the values for later opens; the wrapper applies them only while it is open.
        /// </summary>
        public void SetInsets(int top, int left, int bottom, int right)
        {
            edgeInsets.top = top;
            edgeInsets.left = left;
            edgeInsets.bottom = bottom;
            edgeInsets.right = right;

            webView.SetEdgeInset(edgeInsets.top, edgeInsets.left, edgeInsets.bottom, edgeInsets.right);
        }

        public void SetBackgroundColor(Color c)
        {
            color = c;
            webView.SetBackgroundColor(c);
        }

        public void LoadWebView(string resourceId)
        {
            // A second load while open is refused; close first to switch to another resource.
            if (webView.IsOpened)
            {
                Log.Warn("WebView is already loaded");
                return;
            }

            var resourceUrl = GetResourceUrl(resourceId);
            if (!string.IsNullOrEmpty(resourceUrl))
            {
                webView.Open(resourceUrl);
                // Applied after Open because the wrapper applies insets only while opened and a
                // colour only once a UniWebView exists.
                webView.SetEdgeInset(edgeInsets.top, edgeInsets.left, edgeInsets.bottom, edgeInsets.right);
                webView.SetBackgroundColor(color);

            }
            else
            {
                // The view is not open here, so CloseWebView only raises OnCloseEvent, which tells
                // subscribers that no page is shown.
                CloseWebView();
                Log.Warn("URL cannot be null or empty");
            }
        }

        public void SetPage(int pageNumber)
        {
            // Only warns; the page is still stored and takes effect at the next open.
            if (webView.IsOpened)
            {
                Log.Warn("The method 'SetPage' must be used before the call to the method 'LoadWebView'");
            }

            webView.SetPage(pageNumber);
        }

        public void EvaluatingJavaScript(string js)
        {
            if (!webView.IsOpened)
            {
                Log.Warn("EvaluatingJavaScript can only be called if webView is Open");
                return;
            }

            webView.EvaluatingJavaScript(js);
        }

        public void CloseWebView()
        {
          Log.Info("CloseWebView called (before check if webView.IsOpen)");
		  
            // An open view reports its close through the wrapper's ClosedEventHandler and
            // HandleCloseEvent, and a closed one raises OnCloseEvent directly, so subscribers get
            // one notification either way.
            if (webView.IsOpened)
            {
                webView.Close();
            }   
            else if (OnCloseEvent != null)
            {
                OnCloseEvent(this, new EventArgs());
            }
        }

        private void Awake()
        {
            Initialize();
        }

        private void OnDisable()
        {
            // Disabling or destroying the component tears down the native view.
            CloseWebView();
        }

        private string GetResourceUrl(string resourceId)
        {
            var isWebLink = resourceId.StartsWith("http://") || resourceId.StartsWith("https://");
            if (isWebLink)
            {
                return resourceId;
            }

            var resourcePath = GetResourcePath(resourceId);
            // A null or empty path is passed back so LoadWebView's empty check rejects it.
            if (string.IsNullOrEmpty(resourcePath))
            {
                return resourcePath;
            }

            // Bundled resources become android_asset urls; any other path becomes a file url
            // through LocalUrlBuilder.
            if (resourcePath.StartsWith(RepositoryUtils.BundledRepoFolder))
            {
                resourcePath = System.IO.Path.Combine("file:///android_asset", resourcePath);
            }
            else
            {
                resourcePath = LocalUrlBuilder.GetFileUrl(resourcePath);
            }

            return resourcePath;
        }

        private string GetResourcePath(string resourceId)
        {
            // A missing resource is logged, and the null or empty path still goes back to the
            // caller.
            var filePath = repository.GetFilePath(resourceId, true, ResourceType.Any);
            if (string.IsNullOrEmpty(filePath))
            {
                Log.Error("Can not find the resource-id: " + resourceId);
            }

            return filePath;
        }

        private IWebView CreateWebView()
        {
            // Only the UniWebView-based wrapper exists, and BrowserType is set as a side effect of
            // creating it.
            browserType = BrowserType.UniWebView;
            return new WebView(unityProvider, repository);
        }

        private void HandleCloseEvent(object sender, EventArgs e)
        {
            // Forwards with the wrapper as sender, not this component.
            var handler = OnCloseEvent;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void HandleOnReceivedMessage(object sender, MessageEventArgs e)
        {
            var handler = MessageReceivedEvent;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void HandleEvalJavaScriptFinished(object sender, EvalJavaScriptEventArgs e)
        {
            var handler = EvalJavaScriptFinishedEvent;

            if (handler != null)
            {
                EvalJavaScriptFinishedEvent(sender, e);
            }
        }
    }
}
