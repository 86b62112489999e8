// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public interface Trackable
    {
        string Name { get; }
    }
}
