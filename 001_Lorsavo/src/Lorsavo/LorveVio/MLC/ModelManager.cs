/*
 * Loads a Unity model from its asset bundle in the repository: the bundle's first asset is
 * instantiated, inactive, as the model's object. Releasing destroys the object.
 */
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class ModelManager : IModelManager
    {
        private readonly IRepository repository;

        public ModelManager(IRepository repository)
        {
            this.repository = repository;
        }

        public IPromise<UnityModel> LoadUnityModel(UnityModel unityModel)
        {
            return repository.LoadAssetBundle(unityModel.ResourceId)
                .Then(bundle =>
                {
                    var gameObject = (GameObject)Object.Instantiate(bundle.GetFirstAsset());
                    bundle.Dispose();
                    gameObject.SetActive(false);
                    unityModel.GameObject = gameObject;
                    return unityModel;
                });
        }

        public void ReleaseUnityModel(UnityModel unityModel)
        {
            if (unityModel.GameObject != null)
            {
                Object.Destroy(unityModel.GameObject);
                unityModel.GameObject = null;
            }
        }
    }
}
