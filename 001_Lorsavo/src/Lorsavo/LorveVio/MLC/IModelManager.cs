/*
 * Loading a Unity model returns a promise; releasing it is a separate synchronous call.
 */
using Lorsavo.LorveVio.Core.Async;

namespace Lorsavo.LorveVio.MLC
{
    public interface IModelManager
    {
        IPromise<UnityModel> LoadUnityModel(UnityModel unityModel);
        void ReleaseUnityModel(UnityModel unityModel);
    }
}
