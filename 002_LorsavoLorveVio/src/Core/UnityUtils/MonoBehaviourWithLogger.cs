using Lorsavo.LorveVio.Core.Logger;
using UnityEngine;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    /// <summary>
    /// A MonoBehaviour with a logger named after its runtime class. The logger is made on first use,
    /// so subclasses are free to declare their own Unity messages.
    /// </summary>
    public class MonoBehaviourWithLogger : MonoBehaviour
    {
        ILogger log;

        protected ILogger Log
        {
            get { return log ?? (log = LoggerFactory.GetLogger(GetType())); }
        }
    }
}
