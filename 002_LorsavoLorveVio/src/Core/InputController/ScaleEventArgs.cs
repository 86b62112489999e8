/*
 * Carries a scale gesture's state, position and scale factor to subscribers.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class ScaleEventArgs : EventArgs
	{
		public GestureState GestureState { get; internal set; }

		public Vector2 Position { get; internal set; }

		public float ScaleFactor { get; internal set; }
	}
}
