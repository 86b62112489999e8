using System;
using System.Collections;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// Implementation of the <see cref="ISceneFader"/> service.
    /// </summary>
    /// <remarks>
    /// This implementation requires a child gameObject with the attached <see ref="CanvasGroup"/> component.
    /// <br/><br/>
    /// It uses a <see ref="ISceneManager"/> for loading and unloading scenes.
    /// </remarks>
    public class SceneFader : Module, ISceneFader
    {
        /// <summary>
        /// Dependency injection in the scene.
        /// </summary>
        [Inject]
        protected ISceneManager sceneManager = null;

        /// <summary>
        /// The fade duration.
        /// </summary>
        [SerializeField]
        private float fadeInDuration = 0.5f;

        /// <summary>
        /// The fade duration.
        /// </summary>
        [SerializeField]
        private float fadeOutDuration = 0.5f;
        
        /// <summary>
        /// The <see ref="CanvasGroup"/> instance used for fading.
        /// </summary>
        [SerializeField]
        private CanvasGroup canvasGroup = null;

        /// <summary>
        /// Is the fader in progress of fading?
        /// </summary>
        private bool isFading = false;

        /// <summary>
        /// The currently loaded progress of the new scene.
        /// </summary>
        public float LoadingProgress { get { return sceneManager.LoadingProgress; } }

        /// <summary>
        /// Event is fired when the fading starts.
        /// </summary>
        public event EventHandler<EventArgs> FadeStartedEvent;

        /// <summary>
        /// Event is fired when the fading is finished.
        /// </summary>
        public event EventHandler<EventArgs> FadeEndedEvent;

        /// <inherit/>
        public void FadeToScene(string sceneName)
        {

            FadeToScene(sceneName, fadeInDuration, fadeOutDuration);
        }

        public void FadeToScene(string sceneName, float fadeInDuration, float fadeOutDuration)
        {
            if (isFading)
            {
                Log.Info("Discard scene switch because the scene is fading-in: " + sceneName);
                return;
            }

            StartCoroutine(FadeSceneAsync(sceneName, fadeInDuration, fadeOutDuration));

        }

        /// <inherit/>
        public override void ModuleAwake()
        {
        }

        private void OnEnable()
        {
            isFading = false;
            canvasGroup.gameObject.SetActive(false);
        }
 
        /// <summary>
        /// Loads the new scene in the background and fades.
        /// </summary>
        /// <param name="sceneName">The new scene name.</param>
        private IEnumerator FadeSceneAsync(string sceneName, float fadeInDurationLocal, float fadeOutDurationLocal)
        {
            isFading = true;
            OnFadeStartedEvent();

            canvasGroup.gameObject.SetActive(true);

            float startTime = Time.time;
            float alpha = (Time.time - startTime) / fadeInDurationLocal;

            // fade-out
            while (alpha < 1f)
            {
                canvasGroup.alpha = alpha;
                yield return null;

                alpha = (Time.time - startTime) / fadeInDurationLocal;
            }

            canvasGroup.alpha = 1f;

            // start loading scene
            if (sceneManager.LoadScene(sceneName))
            {
                while (!sceneManager.IsLoadingFinished)
                {
                    yield return null;
                }
            }

            // fade-in
            startTime = Time.time;
            alpha = 1f - ((Time.time - startTime) / fadeOutDurationLocal);

            while (alpha > 0f)
            {
                canvasGroup.alpha = alpha;
                yield return null;

                alpha = 1f - ((Time.time - startTime) / fadeOutDurationLocal);
            }

            canvasGroup.alpha = 0f;
            canvasGroup.gameObject.SetActive(false);

            isFading = false;
            OnFadeEndedEvent();

           
        }

        /// <summary>
        /// Notify event-handler that the fading started.
        /// </summary>
        private void OnFadeStartedEvent()
        {
            EventHandler<EventArgs> fadeStartedEvent = FadeStartedEvent;

            if (fadeStartedEvent != null)
                fadeStartedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notify event-handler that the fading ended.
        /// </summary>
        private void OnFadeEndedEvent()
        {
            EventHandler<EventArgs> fadeEndedEvent = FadeEndedEvent;

            if (fadeEndedEvent != null)
                fadeEndedEvent(this, EventArgs.Empty);
        }
    }
}
