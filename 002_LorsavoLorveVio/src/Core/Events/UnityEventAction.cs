using System;
using UnityEngine.Events;

namespace Lorsavo.LorveVio.Core.Events
{
	/// <summary>
	/// This class represents a unity event which can be invoked as an action event.
	/// </summary>
	[Serializable]
	public class UnityEventAction : UnityEvent, IActionEvent
	{
		public new void Invoke()
		{
			base.Invoke();
		}
	}
}
