using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Hotspot
{
    /// <summary>
    /// A button that opens a hotspot through the hotspot manager above it.
    /// </summary>
    public class HotspotOpenerButton : MonoBehaviour
    {
        [SerializeField]
        private HotspotTransitionController hotspotTransitionController;

        public HotspotManager HotspotManager
        {
            get { return GetComponentInParent<HotspotManager>(); }
        }

        public HotspotTransitionController HotspotTransitionController
        {
            get { return hotspotTransitionController; }
        }
    }
}
