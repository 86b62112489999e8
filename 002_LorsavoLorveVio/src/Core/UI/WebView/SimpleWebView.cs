using System;
using Lorsavo.LorveVio.Core.Logger;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UI.WebView
{
    /// <summary>
    /// Minimal web view that hands URLs to the system through Application.OpenURL instead of
    /// showing an embedded page. Open raises the opened event, opens the URL and immediately raises
    /// the closed event, so listeners get both in one call. Navigation, JavaScript, page, inset and
    /// color calls do nothing or only log a warning, and CanGoBack and CanGoForward always return
    /// false. The loading, JavaScript-result and message events are never raised here, and IsOpened
    /// is never set, so it stays false.
    /// </summary>
    public class SimpleWebView : IWebView
    {
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        public event EventHandler OpenedEventHandler;
        public event EventHandler ClosedEventHandler;
        public event EventHandler LoadingStartedEvent;
        public event EventHandler LoadingFinishedEvent;
        public event EventHandler<EvalJavaScriptEventArgs> EvalJavaScriptFinishedEvent;
        public event EventHandler<MessageEventArgs> OnReceivedMessageEvent;
        public bool IsOpened { get; private set; }
        public bool IsZoomEnabled { get; set; }
        public bool IsToolbarEnabled { get; set; }

        public void SetEdgeInset(int top, int left, int bottom, int right)
        {
            Log.Warn("The web-view method 'SetEdgeInset' is not supported on this platform");
        }

        public void SetBackgroundColor(Color c)
        {
            Log.Warn("The web-view method 'SetBackgroundColor' is not supported on this platform");
        }

        public void Open(string url)
        {
            // Closed is raised right after OpenURL returns, without waiting for the external
            // browser.
            OnOpenedEvent();
            Log.Info("OpenUrl: " + url);
            Application.OpenURL(url);
            OnClosedEvent();
        }

        public void Close()
        {
        }

        public void SetPage(int pageNumber)
        {
            Log.Warn("The web-view method 'SetPage' is not supported on the webplayer platform");
        }

        public void GoBack()
        {
        }

        public bool CanGoBack()
        {
            return false;
        }

        public void GoForward()
        {
        }

        public bool CanGoForward()
        {
            return false;
        }

        public void EvaluatingJavaScript(string js)
        {
            Log.Warn("The web-view method 'EvaluatingJavaScript' is not supported on this platform");
        }

        private void OnOpenedEvent()
        {
            var handler = OpenedEventHandler;
            if (handler != null) handler(this, new EventArgs());
        }

        private void OnClosedEvent()
        {
            var handler = ClosedEventHandler;
            if (handler != null) handler(this, new EventArgs());
        }
    }
}
