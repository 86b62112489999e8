/*
 * Holds the new sizeDelta passed to dimension change handlers.
 */
using System;
using UnityEngine;


namespace Lorsavo.LorveVio.Experience.UI
{
    public class UIBehaviourEventArgs : EventArgs
    {
        public Vector2 Dimension { get; internal set; }
    }
}
