/*
 * Event data carrying the string result of a JavaScript evaluation in a web view.
 */
using System;

namespace Lorsavo.LorveVio.Core.UI.WebView
{
    public class EvalJavaScriptEventArgs : EventArgs
    {
        public EvalJavaScriptEventArgs(string result)
        {
            this.result = result;
        }

        public string result { get; private set; }
    }
}
