/*
 * Declares an embedded web view: open and close a URL, navigate history and pages, and set insets
 * and the background. EvaluatingJavaScript returns nothing; its result comes as
 * EvalJavaScriptEventArgs on EvalJavaScriptFinishedEvent. Other events report opening, closing,
 * load start and finish, and received messages.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UI.WebView
{
    public interface IWebView
    {
        event EventHandler OpenedEventHandler;
        event EventHandler ClosedEventHandler;
        event EventHandler LoadingStartedEvent;
        event EventHandler LoadingFinishedEvent;
        event EventHandler<EvalJavaScriptEventArgs> EvalJavaScriptFinishedEvent;
        event EventHandler<MessageEventArgs> OnReceivedMessageEvent;

        bool IsOpened { get; }
        bool IsZoomEnabled { get; set; }
        bool IsToolbarEnabled { get; set; }

        void SetEdgeInset(int top, int left, int bottom, int right);
        void SetBackgroundColor(Color c);
        void Open(string url);
        void Close();
        void SetPage(int pageNumber);
        void GoBack();
        bool CanGoBack();
        void GoForward();
        bool CanGoForward();
        void EvaluatingJavaScript(string js);
    }
}
