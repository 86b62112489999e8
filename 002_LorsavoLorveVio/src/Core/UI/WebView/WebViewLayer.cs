using Lorsavo.LorveVio.Core.MLLayerStack;

namespace Lorsavo.LorveVio.Core.UI.WebView
{
    /// <summary>
    /// A layer of the layer stack that shows a web view: the WebViewBehaviour on its layer object.
    /// Show pushes the layer and loads the page; Hide pops it.
    /// </summary>
    public class WebViewLayer : MLLayerBase
    {
        private WebViewBehaviour webViewBehaviour;

        public IWebView WebView
        {
            get { return webViewBehaviour.WebView; }
        }

        public BrowserType BrowserType
        {
            get { return webViewBehaviour.BrowserType; }
        }

        public override void InitializeLayer(MLLayerStack.MLLayerStack layerStack, MLLayerBaseBehaviour baseBehaviour)
        {
            webViewBehaviour = baseBehaviour.GetComponentInChildren<WebViewBehaviour>(true);
            webViewBehaviour.Initialize();
            base.InitializeLayer(layerStack, baseBehaviour);
        }

        protected override IMLLayerTransition SetupTransition()
        {
            return new IdleTransition();
        }

        protected override void SetupUnityLayers()
        {
            int[] layers = layerStack.AcquireUnityLayers(1);
            SetupUnityLayers(FirstCamera, baseBehaviour.gameObject, layers[0], true);
        }

        public void Show(string page)
        {
            layerStack.Push(this);
            webViewBehaviour.LoadWebView(page);
        }

        public void Hide()
        {
            layerStack.Pop(this);
        }
    }
}
