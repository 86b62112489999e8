using System;
using System.Collections;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// The <c>Fader</c> class handles the fading of a value between 0 and 1 over a certain time.
    /// </summary>
    public class Fader
    {
        #region Public events

        /// <summary>
        /// The fade in event
        /// </summary>
        public event EventHandler<FadeEventArgs> FadeInEvent;

        /// <summary>
        /// The fade out event
        /// </summary>
        public event EventHandler<FadeEventArgs> FadeOutEvent;

        #endregion

        #region Private properties

        /// <summary>
        /// The fade curve
        /// </summary>
        private AnimationCurve fadeCurve;

        /// <summary>
        /// Flag if the coroutine is still running
        /// </summary>
        private bool coroutineIsRunning;

        /// <summary>
        /// The normalized time
        /// </summary>
        private float normalizedTime;

        /// <summary>
        /// The fade coroutine
        /// </summary>
        private Coroutine fadeCoroutine;

        /// <summary>
        /// Arguments to transfer data to the event handler
        /// </summary>
        private FadeEventArgs fadeArgs;

        /// <summary>
        /// Action called if fade ends
        /// </summary>
        private Action actionEndedCallback;

        /// <summary>
        /// Coroutine function
        /// </summary>
        private Func<IEnumerator, Coroutine> startCoroutine;

        /// <summary>
        /// Coroutine end function
        /// </summary>
        private Action<Coroutine> stopCoroutine;

        #endregion

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Fader"/> class.
        /// </summary>
        /// <param name="fadeCurve">The fade curve.</param>
        /// <param name="startCoroutine">The start coroutine function.</param>
        /// <param name="stopCoroutine">The end function of the coroutine.</param>
        public Fader(AnimationCurve fadeCurve, Func<IEnumerator, Coroutine> startCoroutine, Action<Coroutine> stopCoroutine)
        {
            this.fadeCurve = fadeCurve;
            this.startCoroutine = startCoroutine;
            this.stopCoroutine = stopCoroutine;

            // initialize to default values
            fadeArgs = new FadeEventArgs();
            fadeArgs.FadeState = FadeState.FadedOut;
        }

        #endregion

        #region Class properties

        /// <summary>
        /// Gets the actual fade state.
        /// </summary>
        /// <value>The fade state.</value>
        public FadeState FadeState
        {
            get
            {
                return fadeArgs.FadeState;
            }
        }

        /// <summary>
        /// Gets the actual fade value.
        /// </summary>
        /// <value>The fade value.</value>
        public float FadeValue
        {
            get
            {
                return fadeArgs.FadeValue;
            }
        }

        #endregion

        #region Class instantiation

        /// <summary>
        /// Create a default Fader. Initializes that fader values always must arrive to 0 or 1 normalized values.
        /// </summary>
        /// <param name="unityProvider">The unity provider instance</param>
        public static Fader Create(LorveVio.Core.UnityUtils.IUnityProvider unityProvider)
        {
            // As default a ease in out curve will be used
            AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            return new Fader(fadeCurve, unityProvider.StartCoroutine, unityProvider.StopCoroutine);
        }
        /// <summary>
        /// Create a Fader by using the UnityProvider instance. Initializes that fader values always must arrive to 0 or 1 normalized values.
        /// </summary>
        /// <param name="fadeCurve">The fade curve.</param>
        /// <param name="unityProvider">The unity provider instance</param>
        public static Fader Create(AnimationCurve fadeCurve, LorveVio.Core.UnityUtils.IUnityProvider unityProvider)
        {
            return new Fader(fadeCurve, unityProvider.StartCoroutine, unityProvider.StopCoroutine);
        }

        /// <summary>
        /// Create a default Fader by using the provided MonoBehaviour for coroutine operations. Initializes that fader values always must arrive to 0 or 1 normalized values.
        /// </summary>
        /// <param name="monoBehaviour">The mono behaviour to use (e.g. "this")</param>
        public static Fader Create(MonoBehaviour monoBehaviour)
        {
            // As default a ease in out curve will be used
            AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            return new Fader(fadeCurve, monoBehaviour.StartCoroutine, monoBehaviour.StopCoroutine);
        }

        /// <summary>
        /// Create a Fader by using the provided MonoBehaviour for coroutine operations. Initializes that fader values always must arrive to 0 or 1 normalized values.
        /// </summary>
        /// <param name="fadeCurve">The fade curve.</param>
        /// <param name="monoBehaviour">The mono behaviour to use (e.g. "this").</param>
        public static Fader Create(AnimationCurve fadeCurve, MonoBehaviour monoBehaviour)
        {
            return new Fader(fadeCurve, monoBehaviour.StartCoroutine, monoBehaviour.StopCoroutine);
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Sets the value of the fader instantly and stops any running fade.
        /// After calling this the Fader state is the provided state.
        /// </summary>
        /// <param name="state">The fade state.</param>
        /// <param name="fadeValue">The fade value.</param>
        public void SetFaderValue(FadeState state, float fadeValue)
        {
            StopFadeCoroutine();

            normalizedTime = fadeValue;

            fadeArgs.FadeState = state;
            fadeArgs.FadeValue = fadeCurve.Evaluate(Mathf.Clamp01(fadeValue));
        }

        /// <summary>
        /// Starts the fade in process.
        /// </summary>
        /// <param name="duration">The fade in duration in seconds.</param>
        /// <param name="cbEnded">Optional parameter callback function called when fade is ended.</param>
        public void FadeIn(float duration, Action cbEnded = null)
        {
            if (this.FadeState == FadeState.FadingIn)
            {
                if (cbEnded != null)
                {
                    cbEnded();
                }
                return;
            }

            if (this.FadeState == FadeState.FadedIn)
            {
                // Directly set to faded in
                OnFadeIn(fadeArgs);

                // If registered call ended callback
                if (cbEnded != null)
                {
                    cbEnded();
                }

                return;
            }

            StopFadeCoroutine();

            // Check time passed in case state is FadingOut
            float fadeInStartTime = 0.0f;
            if (this.FadeState == FadeState.FadingOut)
            {
                fadeInStartTime = duration * (1.0f - normalizedTime);
            }
            float startTime = Time.time - fadeInStartTime;

            actionEndedCallback = cbEnded;

            StartFadeCoroutine(FadeInAsync(startTime, duration));
        }

        /// <summary>
        /// Starts the fade out process.
        /// </summary>
        /// <param name="duration">The fade out duration in seconds.</param>
        /// <param name="cbEnded">Optional parameter callback function called when fade is ended.</param>
        public void FadeOut(float duration, Action cbEnded = null)
        {
            if (this.FadeState == FadeState.FadedOut)
            {
                OnFadeOut(fadeArgs);

                // If registered call ended callback
                if (cbEnded != null)
                {
                    cbEnded();
                }
                return;
            }

            StopFadeCoroutine();

            // Check time passed in case state is FadingIn
            float fadeInStartTime = 0.0f;
            if (this.FadeState == FadeState.FadingIn)
            {
                fadeInStartTime = duration * (1.0f - normalizedTime);
            }
            float startTime = Time.time - fadeInStartTime;

            actionEndedCallback = cbEnded;

            StartFadeCoroutine(FadeOutAsync(startTime, duration));
        }

        #endregion

        #region Private function

        private IEnumerator FadeInAsync(float startTime, float duration)
        {
            coroutineIsRunning = true;

            fadeArgs.Duration = duration;
            fadeArgs.FadeState = FadeState.FadingIn;

            // Get actual fade time, e.g. after Out was interrupted
            float fadeTime = Time.time - startTime;
            while (fadeTime < duration)
            {
                normalizedTime = GetNormalizedTime(fadeTime, duration);

                fadeArgs.FadeTime = fadeTime;
                fadeArgs.FadeValue = fadeCurve.Evaluate(normalizedTime);

                OnFadeIn(fadeArgs);

                fadeTime = Time.time - startTime;
                yield return null;
            }

            fadeArgs.FadeState = FadeState.FadedIn;
            fadeArgs.FadeTime = duration;
            fadeArgs.FadeValue = 1f;

            OnFadeIn(fadeArgs);

            fadeCoroutine = null;

            coroutineIsRunning = false;

            // Cleared before the call, so a fade the callback starts keeps its own callback and coroutine
            if (actionEndedCallback != null)
            {
                var callback = actionEndedCallback;
                actionEndedCallback = null;
                callback();
            }
        }

        private IEnumerator FadeOutAsync(float startTime, float duration)
        {
            coroutineIsRunning = true;

            fadeArgs.FadeState = FadeState.FadingOut;
            fadeArgs.Duration = duration;

            // Get actual fade time, e.g. after In was interrupted
            float fadeTime = Time.time - startTime;
            while (fadeTime < duration)
            {
                normalizedTime = GetNormalizedTime(fadeTime, duration);

                fadeArgs.FadeTime = fadeTime;
                fadeArgs.FadeValue = fadeCurve.Evaluate(1f - normalizedTime);

                OnFadeOut(fadeArgs);

                fadeTime = Time.time - startTime;
                yield return null;
            }

            fadeArgs.FadeState = FadeState.FadedOut;
            fadeArgs.FadeTime = duration;
            fadeArgs.FadeValue = 0f;

            OnFadeOut(fadeArgs);

            fadeCoroutine = null;

            coroutineIsRunning = false;

            // Cleared before the call, so a fade the callback starts keeps its own callback and coroutine
            if (actionEndedCallback != null)
            {
                var callback = actionEndedCallback;
                actionEndedCallback = null;
                callback();
            }
        }

        /// <summary>
        /// Gets the normalized time.
        /// </summary>
        /// <returns>The normalized time.</returns>
        /// <param name="fadeTime">Fade time.</param>
        /// <param name="fadeDuration">Fade duration.</param>
        private float GetNormalizedTime(float fadeTime, float fadeDuration)
        {
            return Mathf.Clamp01(fadeTime / fadeDuration);
        }

        /// <summary>
        /// Starts the fade coroutine either when coroutine is not running.
        /// </summary>
        /// <param name="routine">Routine.</param>
        private void StartFadeCoroutine(IEnumerator routine)
        {
            if (coroutineIsRunning && fadeCoroutine == null)
            {
                return;
            }

            fadeCoroutine = startCoroutine(routine);
        }

        /// <summary>
        /// Stops the fade coroutine.
        /// </summary>
        private void StopFadeCoroutine()
        {
            if (fadeCoroutine != null)
            {
                stopCoroutine(fadeCoroutine);

                fadeCoroutine = null;

                coroutineIsRunning = false;
            }
        }

        /// <summary>
        /// Calls the fade in event.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        private void OnFadeIn(FadeEventArgs eventArgs)
        {
            if (FadeInEvent != null)
            {
                FadeInEvent(this, eventArgs);
            }
        }

        /// <summary>
        /// Calls the fade out event.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        private void OnFadeOut(FadeEventArgs eventArgs)
        {
            if (FadeOutEvent != null)
            {
                FadeOutEvent(this, eventArgs);
            }
        }
        #endregion
    }
}
