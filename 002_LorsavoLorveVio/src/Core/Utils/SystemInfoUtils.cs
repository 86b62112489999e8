namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// A helper class for UnitySys information.
    /// </summary>
    public class SystemInfoUtils
    {
        public static string DeviceUniqueIdentifier
        {
            get
            {
                return UnityEngine.SystemInfo.deviceUniqueIdentifier;
            }
        }
    }
}
