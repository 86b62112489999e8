/*
 * Logs the Awake, OnEnable, Start and OnDisable calls of its GameObject by name, so the lifecycle
 * order shows in the log, for example Awake and OnEnable before Start, and OnDisable on each
 * deactivation.
 */
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Project
{
    public class LogCalls : MonoBehaviourWithLogger
    {
        private void Awake()
        {
            Log.Debug(gameObject.name + " Awake");
        }

        private void Start()
        {
            Log.Debug(gameObject.name + " Start");
        }

        private void OnEnable()
        {
            Log.Debug(gameObject.name + " OnEnable");
        }

        private void OnDisable()
        {
            Log.Debug(gameObject.name + " OnDisable");
        }
    }
}
