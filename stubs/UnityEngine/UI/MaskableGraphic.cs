// Part of the stand-in for the Unity engine.
namespace UnityEngine.UI
{
    public class MaskableGraphic : Graphic
    {
    }
}
