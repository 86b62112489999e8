using System;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// The <c>FadeEventArgs</c> class works as a data bag for the fade events.
    /// </summary>
    public class FadeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>The duration.</value>
        public float Duration { get; internal set; }

        /// <summary>
        /// Gets the fade state.
        /// </summary>
        /// <value>The fade state.</value>
        public FadeState FadeState { get; internal set; }

        /// <summary>
        /// Gets the fade time.
        /// </summary>
        /// <value>The fade time.</value>
        public float FadeTime { get; internal set; }

        /// <summary>
        /// Gets the fade value.
        /// </summary>
        /// <value>The fade value.</value>
        public float FadeValue { get; internal set; }
    }
}
