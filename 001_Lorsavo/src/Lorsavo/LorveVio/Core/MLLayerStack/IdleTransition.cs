/*
 * A layer transition that changes nothing on screen: it only follows the fade states, so the layer
 * appears and disappears at once when the stack's fade starts and ends.
 */
using Lorsavo.LorveVio.Experience.ObjectFader;

namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    public class IdleTransition : IMLLayerTransition
    {
        public FadeState TransitionState { get; private set; }

        public void TransitionStart(bool isFadingIn)
        {
            TransitionState = isFadingIn ? FadeState.FadingIn : FadeState.FadingOut;
        }

        public void UpdateTransition(float normalizedTime, bool isFadingIn)
        {
        }

        public void TransitionEnd(bool isFadingIn)
        {
            TransitionState = isFadingIn ? FadeState.FadedIn : FadeState.FadedOut;
        }
    }
}
