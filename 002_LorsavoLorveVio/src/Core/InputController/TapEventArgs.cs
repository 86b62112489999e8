/*
 * Carries the screen position of a tap to subscribers of tap events.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class TapEventArgs : EventArgs
	{
		public Vector2 Position { get; internal set; }
	}
}
