using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Core
{
    /// <summary>
    /// A behaviour that others find through the MatchMaker: on Awake it gets its services, registers
    /// itself and calls ModuleAwake.
    /// </summary>
    public class Module : MonoBehaviourWithLogger
    {
        [Inject]
        protected MatchMaker matchMaker;

        protected void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
            matchMaker.Register(this);
            ModuleAwake();
        }

        public virtual void ModuleAwake()
        {
        }
    }
}
