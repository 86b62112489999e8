/*
 * Event data for a rotate drag: the Euler angle change applied.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    public class RotateEventArgs : EventArgs
    {
        public Vector3 DeltaEulerAngles { get; internal set; }
    }
}
