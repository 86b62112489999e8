using System;

namespace Lorsavo.LorveVio.Core.SystemUtils
{

	/// <summary>
	/// Event that is sent when power state changes;
	/// </summary>
	public class PowerStateEventArgs : EventArgs
	{
		public PowerStateEventArgs ()
		{
		}

		/// <summary>
		/// Gets the state of the power.
		/// </summary>
		/// <value>The state of the power.</value>
		public PowerState PowerState { get; internal set;}

	}
}
