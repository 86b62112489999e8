/*
 * Event data for a scale drag: the scale change and a world scale.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    public class ScaleEventArgs : EventArgs
    {
        public Vector3 DeltaScale { get; internal set; }
        public Vector3 WorldScale { get; internal set; }
    }
}
