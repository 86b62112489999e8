using Lorsavo.LorveVio.Core.Async;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    /// <summary>
    /// Instantiates a prefab inactive, so it can be set up before it wakes; given a promise, the
    /// copy is activated (as active as the prefab) when the promise resolves, else the caller
    /// activates it.
    /// </summary>
    public static class PrefabUtils
    {
        public static GameObject Instantiate(GameObject prefab, IPromise promise, Transform parent, bool worldPositionStays)
        {
            bool isActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject instance = Object.Instantiate(prefab, parent, worldPositionStays);
            prefab.SetActive(isActive);

            if (promise != null)
            {
                Promise.Sync(promise).OnResolved(syncInfo => instance.SetActive(isActive));
            }
            return instance;
        }
    }
}
