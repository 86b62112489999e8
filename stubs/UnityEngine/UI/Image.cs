// Part of the stand-in for the Unity engine.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
