namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// The state of a fade between 0 (faded out) and 1 (faded in).
    /// </summary>
    public enum FadeState
    {
        FadedOut,
        FadingIn,
        FadedIn,
        FadingOut
    }
}
