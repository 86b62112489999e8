// Part of the stand-in for the Vuforia AR camera SDK. A target of a loaded data set; it keeps
// whether extended tracking is on.
namespace Vuforia
{
    public class ObjectTargetImpl : ObjectTarget
    {
        public ObjectTargetImpl(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool ExtendedTracking { get; private set; }

        public bool StartExtendedTracking()
        {
            ExtendedTracking = true;
            return true;
        }

        public bool StopExtendedTracking()
        {
            ExtendedTracking = false;
            return true;
        }
    }
}
