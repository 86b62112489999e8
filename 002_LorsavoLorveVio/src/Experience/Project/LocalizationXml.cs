/*
 * Root of the localization XML, holding the language settings.
 */
using System.Xml.Serialization;

namespace Lorsavo.LorveVio.Experience.Project
{
    [XmlRoot("Localization")]
    public class LocalizationXml
    {
        public LanguageSettingsXml LanguageSettings;
    }
}
