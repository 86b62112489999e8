// Part of the stand-in for the Vuforia AR camera SDK. A model target has one guide view, whose
// image the host sets.
namespace Vuforia
{
    public class ModelTargetImpl : ObjectTargetImpl, ModelTarget
    {
        readonly GuideView guideView = new GuideView();

        public ModelTargetImpl(string name) : base(name)
        {
        }

        public GuideView GetGuideView(int index)
        {
            return index == 0 ? guideView : null;
        }
    }
}
