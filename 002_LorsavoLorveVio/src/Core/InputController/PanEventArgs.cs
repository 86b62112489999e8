/*
 * Carries a pan gesture's state, position and movement delta to subscribers.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class PanEventArgs : EventArgs
	{
		public GestureState GestureState { get; internal set; }

		public Vector2 Position  { get; internal set; }

		public Vector2 DeltaPosition { get; internal set; }
	}
}
