// Stand-in for the UniWebView plug-in: the screen size in web view points (on a desktop player, pixels).
using UnityEngine;

public static class UniWebViewHelper
{
    public static int screenWidth { get { return Screen.width; } }
    public static int screenHeight { get { return Screen.height; } }
}
