// Stand-in for the UniWebView plug-in: a message a page sends by loading a "uniwebview://path?key=value"
// URL; path is the part between the scheme and the arguments.
using System;
using System.Collections.Generic;

public class UniWebViewMessage
{
    public string rawMessage { get; private set; }
    public string scheme { get; private set; }
    public string path { get; private set; }
    public Dictionary<string, string> args { get; private set; }

    public UniWebViewMessage(string rawMessage)
    {
        this.rawMessage = rawMessage;
        args = new Dictionary<string, string>();
        string rest = rawMessage;
        int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
        if (schemeEnd >= 0)
        {
            scheme = rest.Substring(0, schemeEnd);
            rest = rest.Substring(schemeEnd + 3);
        }
        int query = rest.IndexOf('?');
        path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
        if (query < 0) return;
        foreach (string pair in rest.Substring(query + 1).Split('&'))
        {
            string[] keyValue = pair.Split(new[] { '=' }, 2);
            args[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : "";
        }
    }
}
