/*
 * Wraps the scene that raised a visibility event. The setter is internal, so only this assembly
 * can replace it after construction.
 */
using System;

namespace Lorsavo.LorveVio.MLC {
    /// <summary>
    /// Arguments passed with scene events
    /// </summary>
    public class SceneEventArgs : EventArgs {
        /// <summary>
        /// The scene providing the event
        /// </summary>
        public Scene Scene { get; internal set; }

        public SceneEventArgs(Scene scene) : base() {
            this.Scene = scene;
        }
    }
}
