/*
 * Carries the position, direction and duration of a flick to subscribers of flick events.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class FlickEventArgs : EventArgs
	{
		public Vector2 Position { get; internal set; }

		public Vector2 Direction { get; internal set; }

		public float FlickTime { get; internal set; }
	}
}
