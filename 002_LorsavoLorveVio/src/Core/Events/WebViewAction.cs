/*
 * Serializable action: sets the stored page on the web view behaviour, then loads the stored
 * resource id, because the page is read when the view opens.
 */
using System;
using Lorsavo.LorveVio.Core.UI.WebView;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Events
{
    [Serializable]
    public class WebViewAction : IActionEvent
    {
        [SerializeField]
        private WebViewBehaviour webViewBehaviour;

        [SerializeField]
        private string pageResourceId;

        [SerializeField]
        private int pageNumber;

        public void Invoke()
        {
            webViewBehaviour.SetPage(pageNumber);
            webViewBehaviour.LoadWebView(pageResourceId);
        }
    }
}
