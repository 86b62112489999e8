namespace Lorsavo.LorveVio.MLC.Localization
{
    /// <summary>
    /// The controller of the language selector popup.
    /// </summary>
    public class LanguageSelectorPopupController
    {
        public LanguageSelectorPopupController(LanguageSelectorPopup languageSelectorPopup)
        {
            LanguageSelectorPopup = languageSelectorPopup;
        }

        public LanguageSelectorPopup LanguageSelectorPopup { get; private set; }
    }
}
