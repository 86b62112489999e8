using System;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Hotspot
{
    /// <summary>
    /// Moves a hotspot's content from its place in the world to the screen and back.
    /// </summary>
    public class HotspotTransitionController : MonoBehaviour
    {
        public event EventHandler TransitionToScreenStartEvent;

        public event EventHandler TransitionToWorldEndEvent;

        /// <summary>
        /// Is the hotspot shown on the screen?
        /// </summary>
        public bool IsOnScreen { get; private set; }

        public void TransitionToScreen()
        {
            IsOnScreen = true;
            Raise(TransitionToScreenStartEvent);
        }

        public void TransitionToWorldImmediate()
        {
            IsOnScreen = false;
            Raise(TransitionToWorldEndEvent);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
