/*
 * Gesture phase and slider value sent with each ProgressSlider change event.
 */
using Lorsavo.LorveVio.Core.InputController;
using System;


namespace Lorsavo.LorveVio.Experience.UI
{
    public class SliderEventArgs : EventArgs
    {
        public GestureState State { get; internal set; }

        public float Value { get; internal set; }
    }
}
