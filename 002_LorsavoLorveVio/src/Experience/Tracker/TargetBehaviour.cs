using Lorsavo.LorveVio.Project;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    /// <summary>
    /// Content of a target: the target manager activates its game object while the target of that name
    /// is found.
    /// </summary>
    public class TargetBehaviour : MonoBehaviourWithModules
    {
        [SerializeField]
        private string targetName = null;

        [InjectModule]
        private ITargetManager targetManager = null;

        public string TargetName
        {
            get { return targetName; }
        }

        private void Awake()
        {
            InjectDependencies();
        }

        protected override void ModulesInitialized()
        {
            targetManager.RegisterTarget(this);
        }

        private void OnDestroy()
        {
            if (targetManager != null)
            {
                targetManager.UnregisterTarget(this);
            }
        }
    }
}
