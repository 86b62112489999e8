using Lorsavo.LorveVio.Core.IoC;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Parameters
{
    /// <summary>
    /// Binds a behaviour to the program's parameter manager.
    /// </summary>
    public class ParameterBinder
    {
        [Inject]
        private ParameterManager parameterManager;

        public ParameterBinder(MonoBehaviour owner)
        {
            IoCContainer.Instance.BuildUp(this);
        }

        public ParameterManager ParameterManager
        {
            get { return parameterManager; }
        }
    }
}
