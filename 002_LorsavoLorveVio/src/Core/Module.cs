using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Core
{
    /// <summary>
    /// A behaviour that others find through the MatchMaker: on Awake it gets its services, calls
    /// ModuleAwake and registers itself.
    /// </summary>
    public class Module : MonoBehaviourWithLogger
    {
        [Inject]
        protected MatchMaker matchMaker;

        protected void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
            ModuleAwake();
            matchMaker.Register(this);
        }

        public virtual void ModuleAwake()
        {
        }
    }
}
