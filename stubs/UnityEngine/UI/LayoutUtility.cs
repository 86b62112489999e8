// Part of the stand-in for the Unity engine: the preferred height is the largest that the layout
// element and the text on the object ask for.
namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect)
        {
            float height = 0f;
            var element = rect.GetComponent<LayoutElement>();
            if (element != null) height = Mathf.Max(height, Mathf.Max(element.minHeight, element.preferredHeight));
            var text = rect.GetComponent<Text>();
            if (text != null) height = Mathf.Max(height, text.preferredHeight);
            return height;
        }
    }
}
