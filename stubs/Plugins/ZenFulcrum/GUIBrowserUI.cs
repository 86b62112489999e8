// Stand-in for the ZenFulcrum Embedded Browser plug-in: the browser's UI surface on a canvas.
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    [RequireComponent(typeof(RectTransform))]
    public class GUIBrowserUI : MonoBehaviour, IBrowserUI
    {
    }
}
