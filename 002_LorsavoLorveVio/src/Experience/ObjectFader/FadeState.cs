namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// The state of a <see cref="Fader"/>.
    /// </summary>
    public enum FadeState
    {
        FadedOut,
        FadingIn,
        FadedIn,
        FadingOut
    }
}
