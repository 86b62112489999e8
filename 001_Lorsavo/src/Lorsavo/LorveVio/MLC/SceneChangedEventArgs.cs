/*
 * Carries the scene being left and the scene being entered as readonly fields fixed at
 * construction. The constructor does not check them, so either can be null if a caller passes
 * null.
 */
using System;

namespace Lorsavo.LorveVio.MLC {
    /// <summary>
    /// Arguments passed with scene changed events
    /// </summary>
    public class SceneChangedEventArgs : EventArgs {
        /// <summary>
        /// The old scene
        /// </summary>
        public readonly Scene sceneOld;
        /// <summary>
        /// The new scene
        /// </summary>
        public readonly Scene sceneNew;

        public SceneChangedEventArgs(Scene sceneOld, Scene sceneNew) : base() {
            this.sceneOld = sceneOld;
            this.sceneNew = sceneNew;
        }
    }
}
