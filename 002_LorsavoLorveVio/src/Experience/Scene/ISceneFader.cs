using System;

namespace Lorsavo.LorveVio.Experience.Scene
{
    /// <summary>
    /// Fades the screen out, switches to another scene and fades back in.
    /// </summary>
    public interface ISceneFader
    {
        float LoadingProgress { get; }

        event EventHandler<EventArgs> FadeStartedEvent;

        event EventHandler<EventArgs> FadeEndedEvent;

        void FadeToScene(string sceneName);

        void FadeToScene(string sceneName, float fadeInDuration, float fadeOutDuration);
    }
}
