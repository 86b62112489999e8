// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public class GuideView
    {
        public GuideView(Image image)
        {
            Image = image;
        }

        public Image Image { get; private set; }
    }
}
