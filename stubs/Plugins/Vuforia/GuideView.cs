// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public class GuideView
    {
        public Image Image { get; set; }
    }
}
