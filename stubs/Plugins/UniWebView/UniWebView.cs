// Stand-in for the UniWebView plug-in (2.x API): a web view that loads a URL without showing it.
// Load reports the load begun at once and finished on the next frame (a file:// URL loads when the
// file exists; other URLs are not fetched). Evaluated JavaScript is not run: each script is noted
// in HostScripts and handed to the host's HostJavaScript (the page's scripts), whose result is
// reported at once; the host sends the page's messages with HostSendMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public event LoadCompleteDelegate OnLoadComplete;
    public event LoadBeginDelegate OnLoadBegin;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    public event ReceivedMessageDelegate OnReceivedMessage;

    public static Func<string, string> HostJavaScript;

    public readonly List<string> HostScripts = new List<string>();

    readonly List<string> history = new List<string>();
    int historyIndex = -1;
    bool loading;

    public string url { get; set; }
    public string currentUrl { get { return historyIndex < 0 ? null : history[historyIndex]; } }
    public bool zoomEnable { get; set; }
    public bool toolBarShow { get; set; }
    public UniWebViewEdgeInsets insets { get; set; } = new UniWebViewEdgeInsets(0, 0, 0, 0);
    public Color backgroundColor { get; private set; } = Color.white;

    public void Load()
    {
        history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
        history.Add(url);
        historyIndex = history.Count - 1;
        StartLoading();
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        if (finishAction != null) finishAction();
    }

    public void ShowToolBar(bool animate) { toolBarShow = true; }

    public void HideToolBar(bool animate) { toolBarShow = false; }

    public bool CanGoBack() { return historyIndex > 0; }

    public bool CanGoForward() { return historyIndex < history.Count - 1; }

    public void GoBack()
    {
        if (!CanGoBack()) return;
        historyIndex--;
        StartLoading();
    }

    public void GoForward()
    {
        if (!CanGoForward()) return;
        historyIndex++;
        StartLoading();
    }

    public void SetBackgroundColor(Color color) { backgroundColor = color; }

    public void SetShowSpinnerWhenLoading(bool show) { }

    public void EvaluatingJavaScript(string javaScript)
    {
        HostScripts.Add(javaScript);
        string result = HostJavaScript == null ? null : HostJavaScript(javaScript);
        if (OnEvalJavaScriptFinished != null) OnEvalJavaScriptFinished(this, result);
    }

    public void HostSendMessage(string rawMessage)
    {
        if (OnReceivedMessage != null) OnReceivedMessage(this, new UniWebViewMessage(rawMessage));
    }

    void StartLoading()
    {
        loading = true;
        if (OnLoadBegin != null) OnLoadBegin(this, currentUrl);
    }

    void Update()
    {
        if (!loading) return;
        loading = false;
        string error = null;
        if (currentUrl != null && currentUrl.StartsWith("file://") && !System.IO.File.Exists(new Uri(currentUrl).LocalPath))
            error = "File not found: " + currentUrl;
        if (OnLoadComplete != null) OnLoadComplete(this, error == null, error);
    }
}
