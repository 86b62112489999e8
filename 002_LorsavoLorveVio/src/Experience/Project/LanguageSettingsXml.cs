/*
 * XML language settings: the default language and the list of languages offered.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lorsavo.LorveVio.Experience.Project
{
    public class LanguageSettingsXml
    {
        public string DefaultLanguage;

        [XmlArrayItem("Language")]
        public List<LanguageXml> Languages = new List<LanguageXml>();
    }
}
