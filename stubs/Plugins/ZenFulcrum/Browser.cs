// Stand-in for the ZenFulcrum Embedded Browser plug-in: a browser that loads a URL without showing
// it. Setting Url makes it ready at once and loaded on the next frame. Evaluated JavaScript is not
// run: each script is noted in HostScripts and handed to the host's HostJavaScript (the page's
// scripts), whose result (or error) settles the script's promise at once; HostCallFunction calls a function
// the scripts registered, as the page would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public delegate void JSCallback(JSONNode args);

    public class Browser : MonoBehaviour
    {
        public static Func<string, string> HostJavaScript;

        public readonly List<string> HostScripts = new List<string>();

        readonly Dictionary<string, JSCallback> functions = new Dictionary<string, JSCallback>();
        readonly List<Action> whenLoaded = new List<Action>();
        readonly List<string> history = new List<string>();
        int historyIndex = -1;
        bool isLoaded;
        string url;

        public Color32 backgroundColor { get; set; }
        public float Zoom { get; set; }
        public Vector2 Size { get; private set; }

        public string Url
        {
            get { return url; }
            set
            {
                history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
                history.Add(value);
                historyIndex = history.Count - 1;
                Navigate();
            }
        }

        public bool CanGoBack { get { return historyIndex > 0; } }
        public bool CanGoForward { get { return historyIndex < history.Count - 1; } }

        public void GoBack()
        {
            if (!CanGoBack) return;
            historyIndex--;
            Navigate();
        }

        public void GoForward()
        {
            if (!CanGoForward) return;
            historyIndex++;
            Navigate();
        }

        public void WhenReady(Action callback) { callback(); }

        public void WhenLoaded(Action callback)
        {
            if (isLoaded) callback();
            else whenLoaded.Add(callback);
        }

        public void RegisterFunction(string name, JSCallback callback) { functions[name] = callback; }

        public void Resize(int width, int height) { Size = new Vector2(width, height); }

        public IPromise<JSONNode> EvalJS(string script, string scriptURL = "scripted command")
        {
            HostScripts.Add(script);
            try
            {
                return new Promise<JSONNode>(new JSONNode(HostJavaScript == null ? null : HostJavaScript(script)));
            }
            catch (Exception e)
            {
                return new Promise<JSONNode>(e);
            }
        }

        public void HostCallFunction(string name, params string[] args)
        {
            functions[name](new JSONNode(Array.ConvertAll(args, a => new JSONNode(a))));
        }

        void Navigate()
        {
            url = history[historyIndex];
            isLoaded = false;
        }

        void Update()
        {
            if (isLoaded || url == null) return;
            isLoaded = true;
            var callbacks = whenLoaded.ToArray();
            whenLoaded.Clear();
            foreach (Action callback in callbacks) callback();
        }
    }
}
