// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public class VuMarkTarget
    {
        public VuMarkTarget(InstanceId instanceId)
        {
            InstanceId = instanceId;
        }

        public InstanceId InstanceId { get; private set; }
    }
}
