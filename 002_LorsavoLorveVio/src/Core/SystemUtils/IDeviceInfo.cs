/*
 * Reports the app's bundle identifier and versions, plus the device power state and an event
 * carrying power state arguments.
 */
using System;

namespace Lorsavo.LorveVio.Core.SystemUtils
{
    public interface IDeviceInfo
    {
        PowerState PowerState { get; }
        event EventHandler<PowerStateEventArgs> PowerStateEvent;
        string BundleVersion { get; }
        string BundleIdentifier { get; }
        string BundleVersionShort { get; }
    }
}
