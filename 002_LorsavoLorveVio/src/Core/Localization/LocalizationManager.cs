using System.Globalization;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Utils;

namespace Lorsavo.LorveVio.Core.Localization
{
    /// <summary>
    /// The texts of the user's language (the language the repositories localize by), read from the
    /// properties resource "localization/&lt;language&gt;.properties"; a key it lacks gives the default.
    /// </summary>
    public class LocalizationManager : ILocalizationManager
    {
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        private readonly Properties texts = new Properties();

        public LocalizationManager(IRepository repository)
        {
            string resourceId = "localization/" + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + ".properties";
            repository.LoadText(resourceId)
                .Then(text => { texts.Load(resourceId, text); return text; })
                .Catch(e => Log.Info("No localized texts: " + resourceId));
        }

        public string GetText(string key, string defaultText)
        {
            return texts.GetProperty(key, defaultText);
        }
    }
}
