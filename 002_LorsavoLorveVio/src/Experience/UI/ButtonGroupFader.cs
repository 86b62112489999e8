using Lorsavo.LorveVio.Experience.ObjectFader;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.UI
{
    /// <summary>
    /// Fades a group of buttons in and out through the CanvasGroup on its object; the buttons can
    /// only be used while the group is shown. It starts hidden.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class ButtonGroupFader : MonoBehaviour
    {
        [SerializeField]
        private float fadeDuration = 0.3f;

        private CanvasGroup canvasGroup;

        private Fader fader;

        /// <summary>
        /// Is the group shown or fading in?
        /// </summary>
        public bool IsShown
        {
            get { return fader.FadeState == FadeState.FadedIn || fader.FadeState == FadeState.FadingIn; }
        }

        public void FadeIn()
        {
            canvasGroup.interactable = canvasGroup.blocksRaycasts = true;
            fader.FadeIn(fadeDuration);
        }

        public void FadeOut()
        {
            canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
            fader.FadeOut(fadeDuration);
        }

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            fader = Fader.Create(this);
            fader.FadeInEvent += HandleFade;
            fader.FadeOutEvent += HandleFade;
            fader.SetFaderValue(FadeState.FadedOut, 0f);
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
        }

        private void HandleFade(object sender, FadeEventArgs e)
        {
            canvasGroup.alpha = e.FadeValue;
        }
    }
}
