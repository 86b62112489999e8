// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public enum InstanceIdType
    {
        BYTES,
        STRING,
        NUMERIC
    }
}
