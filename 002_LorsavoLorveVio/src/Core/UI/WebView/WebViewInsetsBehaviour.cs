/*
 * Measures up to four optional RectTransforms in pixels and passes them to the WebViewBehaviour as
 * insets, so the web view leaves room for that UI. The insets are recalculated whenever the screen
 * changes and whenever the web view raises its opened event. Both handlers are unsubscribed on
 * destroy.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UI.WebView
{
    [RequireComponent(typeof(WebViewBehaviour))]
    public class WebViewInsetsBehaviour : MonoBehaviourWithLogger
    {
        [Inject]
        protected IUnityProvider unityProvider;

        [SerializeField]
        private RectTransform topInsetRect,leftInsetRect,bottomInsetRect,rightInsetRect;

        private WebViewBehaviour webView;

        /// <summary>
        /// BuildUp must run first so that the injected unityProvider is set before subscribing. The
        /// WebViewBehaviour's WebView must already exist at this point.
        /// </summary>
        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
            webView = GetComponent<WebViewBehaviour>();
            unityProvider.ScreenChangedEvent += HandleScreenChangedEvent;
            webView.WebView.OpenedEventHandler += HandleLoadedEventHandler;
        }

        
        private void OnDestroy()
        {
            unityProvider.ScreenChangedEvent -= HandleScreenChangedEvent;
            webView.WebView.OpenedEventHandler -= HandleLoadedEventHandler;
        }

        private void HandleLoadedEventHandler(object sender, EventArgs e)
        {
            UpdateInsets();
        }

        private void HandleScreenChangedEvent(object sender, ScreenEventArgs e)
        {
            UpdateInsets();
        }

        /// <summary>
        /// Top and bottom use a rect's pixel height, and left and right use its pixel width. An
        /// unassigned rect counts as 0, and values are truncated to int.
        /// </summary>
        private void UpdateInsets()
        {
            int topInset = 0;
            if (topInsetRect != null)
            {
                var pixelSize = topInsetRect.GetSizeInPixels();
                topInset = (int)pixelSize.y;
            }

            int leftInset = 0;
            if (leftInsetRect != null)
            {
                var pixelSize = leftInsetRect.GetSizeInPixels();
                leftInset = (int)pixelSize.x;
            }

            int bottomInset = 0;
            if (bottomInsetRect != null)
            {
                var pixelSize = bottomInsetRect.GetSizeInPixels();
                bottomInset = (int)pixelSize.y;
            }

            int rightInset = 0;
            if (rightInsetRect != null)
            {
                var pixelSize = rightInsetRect.GetSizeInPixels();
                rightInset = (int)pixelSize.x;
            }

            Log.InfoFormat("UpdateInsets t: {0} l: {1} b: {2} r: {3}", topInset, leftInset, bottomInset,rightInset);

            webView.SetInsets(topInset, leftInset, bottomInset, rightInset);
        }
    }

}
