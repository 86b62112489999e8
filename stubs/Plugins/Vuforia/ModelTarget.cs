// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public interface ModelTarget : ObjectTarget
    {
        GuideView GetGuideView(int index);
    }
}
