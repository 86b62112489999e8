/*
 * Records hotspots as they are opened so they can all be sent back at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Hotspot
{
    /// <summary>
    /// Opens the hotspots below it and closes the opened ones.
    /// </summary>
    public class HotspotManager : MonoBehaviour
    {
        /// <summary>
        /// Not deduplicated: opening the same hotspot twice lists it twice.
        /// </summary>
        private readonly List<HotspotTransitionController> openedHotspots = new List<HotspotTransitionController>();

        public void OpenHotspot(HotspotTransitionController hotspot)
        {
            hotspot.TransitionToScreen();
            openedHotspots.Add(hotspot);
        }

        public void CloseAllOpenedHotspotsImmediate()
        {
            foreach (var hotspot in openedHotspots)
            {
                // Skips entries whose objects have been destroyed, which Unity compares equal to
                // null, then clears the list either way.
                if (hotspot != null)
                {
                    hotspot.TransitionToWorldImmediate();
                }
            }
            openedHotspots.Clear();
        }
    }
}
