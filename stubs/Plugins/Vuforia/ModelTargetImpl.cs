// Part of the stand-in for the Vuforia AR camera SDK. The host adds the guide views.
using System.Collections.Generic;

namespace Vuforia
{
    public class ModelTargetImpl : ObjectTargetImpl, ModelTarget
    {
        public ModelTargetImpl(string name) : base(name)
        {
        }

        public List<GuideView> GuideViews { get; } = new List<GuideView>();

        public GuideView GetGuideView(int index)
        {
            return index < GuideViews.Count ? GuideViews[index] : null;
        }
    }
}
