/*
 * Carries the TRS matrix that SceneController stores as its transition matrix.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC {
    public class ProjectionTransitionEventArgs : EventArgs {
        public ProjectionTransitionEventArgs() : base() { }

        public Matrix4x4 TRSMatrix { get; set; }
    }
}
