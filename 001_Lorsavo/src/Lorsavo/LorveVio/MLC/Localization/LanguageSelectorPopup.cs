namespace Lorsavo.LorveVio.MLC.Localization
{
    /// <summary>
    /// The popup that selects the language of the app.
    /// </summary>
    public class LanguageSelectorPopup
    {
    }
}
