// Part of the stand-in for the Unity engine (settings only, see LayoutGroup).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
