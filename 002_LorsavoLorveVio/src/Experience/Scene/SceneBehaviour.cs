using Lorsavo.LorveVio.Core.IoC;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// The root of a loaded scene: registers the scene with the scene manager when it is loaded and
    /// un-registers it when it is destroyed. A persistent scene is never unloaded.
    /// </summary>
    public class SceneBehaviour : MonoBehaviour
    {
        [SerializeField]
        private bool isPersistent;

        [Inject]
        protected ISceneManager sceneManager = null;

        private string sceneName;

        public bool IsPersistent
        {
            get { return isPersistent; }
        }

        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
            sceneName = gameObject.scene.name;
            sceneManager.RegisterScene(sceneName, this);
        }

        private void OnDestroy()
        {
            sceneManager.UnregisterScene(sceneName);
        }
    }
}
