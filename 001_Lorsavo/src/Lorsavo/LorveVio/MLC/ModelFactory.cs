/*
 * Creates the entities of the app model (the members of IModelFactory the app config uses).
 */
using Lorsavo.LorveVio.MLC.Session;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class ModelFactory
    {
        private readonly SceneManager sceneManager;
        private readonly ISessionManager sessionManager;
        private readonly IModelManager modelManager;
        private readonly GameObject loadingScreen;

        public ModelFactory(SceneManager sceneManager, ISessionManager sessionManager, IModelManager modelManager, GameObject loadingScreen)
        {
            this.sceneManager = sceneManager;
            this.sessionManager = sessionManager;
            this.modelManager = modelManager;
            this.loadingScreen = loadingScreen;
        }

        public LorveVioApp CreateLorveVioApp()
        {
            return new LorveVioApp(sceneManager, loadingScreen);
        }

        public ARScene CreateARScene(string id, LorveVioApp lorveVioApp)
        {
            return new ARScene(id, lorveVioApp, sessionManager);
        }

        public VRScene CreateVRScene(string id, LorveVioApp lorveVioApp)
        {
            return new VRScene(id, lorveVioApp, sessionManager);
        }

        public View CreateView(string id, string name, Scene scene)
        {
            return new View(id, name, scene);
        }

        public Model CreateModel(string id, View view)
        {
            return new Model(id, view);
        }

        public UnityModel CreateUnityModel(string resourceId, ModelType modelType)
        {
            return new UnityModel(resourceId, modelType, modelManager);
        }
    }
}
