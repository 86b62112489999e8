/*
 * Shows a target-lost overlay by fading a CanvasGroup's alpha in when the target manager reports
 * the target inactive and out when it reports it active. The fader and the event subscriptions are
 * set up only in ModulesInitialized, after the target manager module has been injected. The
 * overlay's GameObject is switched on before every fade and switched off again once a fade-out
 * finishes.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.ObjectFader;
using Lorsavo.LorveVio.Project;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    public class TargetLostScreen : MonoBehaviourWithModules
    {
        [SerializeField]
        private CanvasGroup targetLostScreen = null;

        [SerializeField]
        private float fadeDuration = 0.2F;
		
        [Inject]
        protected IUnityProvider unityProvider = null;

        [InjectModule]
        private ITargetManager targetManager = null;
        private Fader fader;
        
        private void Awake()
        {
            InjectDependencies();
        }

        private void HandleFadeIn(object sender, FadeEventArgs fadeArgs)
        {
            targetLostScreen.alpha = fadeArgs.FadeValue;
        }

        private void HandleFadeOut(object sender, FadeEventArgs fadeArgs)
        {
            targetLostScreen.alpha = fadeArgs.FadeValue;

            if (fadeArgs.FadeState == FadeState.FadedOut)
            {
                targetLostScreen.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // The target manager may still be unset if the object is destroyed before module
            // injection, in which case there is nothing to unsubscribe.
            if (targetManager == null)
            {
                return;
            }

            targetManager.TargetActiveEvent -= HandleTargetActiveEvent;
            targetManager.TargetInactiveEvent -= HandleTargetInactiveEvent;
        }

        protected override
        void ModulesInitialized()
        {
            fader = Fader.Create(AnimationCurve.EaseInOut(0, 0, 1, 1), unityProvider);
            fader.FadeInEvent  += HandleFadeIn;
            fader.FadeOutEvent += HandleFadeOut;

            // A zero duration sets the overlay to match the current target state immediately
            // rather than animating.
            if (targetManager.IsTargetActive)
            {
                fader.FadeOut(0f, null);
            }
            else
            {
                fader.FadeIn(0f, null);
            }

            // Subscribing after the initial fade means the first visible transition comes from the
            // next target state change.
            targetManager.TargetActiveEvent   += HandleTargetActiveEvent;
            targetManager.TargetInactiveEvent += HandleTargetInactiveEvent;
        }

        private void HandleTargetInactiveEvent(object sender, System.EventArgs e)
        {
            targetLostScreen.gameObject.SetActive(true);
            fader.FadeIn(fadeDuration, null);
        }

        private void HandleTargetActiveEvent(object sender, System.EventArgs e)
        {
            // Activated even for a fade-out; HandleFadeOut switches it off again when the fade
            // reaches FadedOut.
            targetLostScreen.gameObject.SetActive(true);
            fader.FadeOut(fadeDuration, null);
        }
    }
}
