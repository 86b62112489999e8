// Part of the stand-in for the Vuforia AR camera SDK.
namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum StorageType
        {
            STORAGE_APP,
            STORAGE_APPRESOURCE,
            STORAGE_ABSOLUTE
        }

        public enum InitError
        {
            INIT_EXTERNAL_DEVICE_NOT_DETECTED,
            INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH,
            INIT_LICENSE_ERROR_CANCELED_KEY,
            INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT,
            INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT,
            INIT_LICENSE_ERROR_INVALID_KEY,
            INIT_LICENSE_ERROR_MISSING_KEY,
            INIT_NO_CAMERA_ACCESS,
            INIT_DEVICE_NOT_SUPPORTED,
            INIT_ERROR
        }
    }
}
