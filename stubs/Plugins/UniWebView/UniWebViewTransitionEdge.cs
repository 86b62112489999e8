// Stand-in for the UniWebView plug-in.
public enum UniWebViewTransitionEdge
{
    None,
    Top,
    Left,
    Bottom,
    Right
}
