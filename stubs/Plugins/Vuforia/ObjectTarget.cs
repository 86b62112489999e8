// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public interface ObjectTarget : Trackable
    {
        bool StartExtendedTracking();
        bool StopExtendedTracking();
    }
}
