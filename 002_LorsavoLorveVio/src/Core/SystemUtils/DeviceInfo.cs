/*
 * Reports device information. Power state is reported as Unknown, and the bundle properties return
 * fixed text. Listeners for power-state changes are served by polling on the Unity provider's
 * update event, which stays hooked only while at least one listener is subscribed.
 */
using System;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using Lorsavo.LorveVio.Core.Logger;

namespace Lorsavo.LorveVio.Core.SystemUtils
{
	public class DeviceInfo : IDeviceInfo
	{
		private static readonly ILogger Log = LoggerFactory.GetLoggerForClass ();

		IUnityProvider unityProvider;

		public DeviceInfo (IUnityProvider unityProvider)
		{
			this.unityProvider = unityProvider;
		}

		public PowerState PowerState {
			get {return PowerState.Unknown;}
		}

		EventHandler<PowerStateEventArgs> powerStateEvent;
		PowerStateEventArgs powerStateEventArgs;

		public event EventHandler<PowerStateEventArgs> PowerStateEvent {
			// The first subscriber creates the shared event args and hooks polling. Removing the
			// last subscriber unhooks polling and clears the args, so a later subscriber starts
			// fresh.
			add {
				if (powerStateEventArgs == null) {
					powerStateEventArgs = new PowerStateEventArgs();
					powerStateEventArgs.PowerState = PowerState.Unknown;

					unityProvider.UpdateEvent += CheckPowerStateChange;
				}

				powerStateEvent += value;
			}

			remove {
				powerStateEvent -= value;
				if (powerStateEvent == null)
				{
					unityProvider.UpdateEvent -= CheckPowerStateChange;
					powerStateEventArgs = null;
				}
			}
		}

		void CheckPowerStateChange ()
		{
			// The event is raised only when the polled state differs from the last one raised, and
			// the same args object is reused each time.
			PowerState powerState = PowerState;
			if (powerState != powerStateEventArgs.PowerState)
			{
				powerStateEventArgs.PowerState = powerState;
				OnPowerStateEvent(powerStateEventArgs);
			}

		}

		void OnPowerStateEvent (PowerStateEventArgs powerStateEventArgs)
		{
			Log.Debug ("PowerState changed: " + powerStateEventArgs.PowerState);
			if (powerStateEvent != null) {
				powerStateEvent(this, powerStateEventArgs);
			}
		}

		public string BundleVersion{
			get { return "bundle version not available"; }
		}

		public string BundleIdentifier{
			get { return "bundle identifier not available"; }
		}

		public string BundleVersionShort{
			get { return "bundle version short not available"; }
		}

	}
}
