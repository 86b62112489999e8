namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// An object that fades in and out.
    /// </summary>
    public interface IObjectFader
    {
        FadeState FadeState { get; }

        void FadeIn();

        void FadeIn(float duration);

        void FadeOut();

        void FadeOut(float duration);
    }
}
