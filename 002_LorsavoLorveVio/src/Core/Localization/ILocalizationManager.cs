namespace Lorsavo.LorveVio.Core.Localization
{
    public interface ILocalizationManager
    {
        /// <summary>
        /// The text of the key in the current language, or defaultText when it has none.
        /// </summary>
        string GetText(string key, string defaultText);
    }
}
