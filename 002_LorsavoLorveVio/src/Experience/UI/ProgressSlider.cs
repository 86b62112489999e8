/*
 * Extends the UI slider so code can push progress into it without overriding the user, and so
 * listeners hear each drag gesture. A press raises Began and blocks SetProgress, each drag raises
 * Updated, and release raises Ended, then lifts the block at the end of that frame.
 */
using Lorsavo.LorveVio.Core.InputController;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Lorsavo.LorveVio.Experience.UI
{
    [AddComponentMenu("UI/Nordwind/Progress Slider", 32)]
    public class ProgressSlider : Slider
    {
        private bool isSliderInput;
        /// <summary>
        /// One instance is reused for every event, so its values change on the next gesture.
        /// </summary>
        private SliderEventArgs sliderEventArgs;

        public event EventHandler<SliderEventArgs> SliderChangedEvent;


        /// <summary>
        /// Ignored while the user holds the slider, so outside updates cannot overwrite a drag in
        /// progress.
        /// </summary>
        public void SetProgress(float progressValue)
        {
            if (this.isSliderInput)
            {
                return;
            }

            this.value = progressValue;
        }


        protected override void Awake()
        {
            base.Awake();
            this.sliderEventArgs = new SliderEventArgs();
        }


        protected override void OnEnable()
        {
            base.OnEnable();
            // Clears a block left set when the object was deactivated before
            // DisableSliderInputAsync could run.
            this.isSliderInput = false;
        }


        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            this.isSliderInput = true;
            OnSliderChangedEvent(GestureState.Began);
        }


        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            this.sliderEventArgs.State = GestureState.Ended;
            OnSliderChangedEvent(GestureState.Ended);
            StartCoroutine(DisableSliderInputAsync());
        }


        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            OnSliderChangedEvent(GestureState.Updated);
        }


        /// <summary>
        /// Waiting until the end of the frame stops SetProgress calls made in the release frame
        /// from overwriting the released value.
        /// </summary>
        private IEnumerator DisableSliderInputAsync()
        {
            yield return new WaitForEndOfFrame();

            this.isSliderInput = false;
        }


        /// <summary>
        /// Sends the slider's current value; nothing is raised when there are no subscribers.
        /// </summary>
        private void OnSliderChangedEvent(GestureState gestureState)
        {
            var changeEvent = this.SliderChangedEvent;
            if (changeEvent != null)
            {
                this.sliderEventArgs.State = gestureState;
                this.sliderEventArgs.Value = this.value;
                changeEvent(this, this.sliderEventArgs);
            }
        }
    }
}
