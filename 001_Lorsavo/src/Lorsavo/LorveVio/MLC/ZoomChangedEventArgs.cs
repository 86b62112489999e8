/*
 * Event data for a zoom change, carrying a Matrix4x4 in TRSMatrix.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC {
	public class ZoomChangedEventArgs : EventArgs {
		public ZoomChangedEventArgs() {
		}

		public Matrix4x4 TRSMatrix { get; set; }
	}
}
