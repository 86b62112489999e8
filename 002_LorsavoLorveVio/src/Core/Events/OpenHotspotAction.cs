/*
 * When the serialized opener button has a hotspot manager, all opened hotspots are closed at once,
 * and then the opener's transition controller is opened; without a manager it does nothing.
 */
using Lorsavo.LorveVio.Experience.Hotspot;
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Events
{
	[Serializable]
	public class OpenHotspotAction : IActionEvent
	{
		public void Invoke()
		{
			var hotspotmanager = hotspotOpener.HotspotManager;

			if (hotspotmanager == null)
			{
				return;
			}

			hotspotmanager.CloseAllOpenedHotspotsImmediate();
			hotspotmanager.OpenHotspot(hotspotOpener.HotspotTransitionController);
		}

		[SerializeField]
		 private HotspotOpenerButton hotspotOpener;
	}
}
