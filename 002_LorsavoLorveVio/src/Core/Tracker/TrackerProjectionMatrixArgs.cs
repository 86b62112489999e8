using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// Class containing event arguments for any projection matrix related event.
    /// </summary>
    public class TrackerProjectionMatrixArgs : EventArgs
    {
        public Matrix4x4 ProjectionMatrix { get; internal set; }
    }
}
