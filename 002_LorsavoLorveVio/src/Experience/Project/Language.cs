/*
 * Converts deserialized localization XML objects into runtime settings whose properties can only
 * be set by the Create factories. LocalizationSettings.Create copies the default language code and
 * builds one Language per XML entry. CreateEmpty gives an empty language list and leaves
 * DefaultLanguage null.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Project
{
    public class Language
    {
        public string Code { get; private set; }
        public string Icon { get; private set; }
        /// <summary>
        /// Copies the code and icon strings exactly as they are, without checking them.
        /// </summary>
        public static Language Create(LanguageXml languageXml)
        {
            Language lan = new Language();
            lan.Code = languageXml.Code;
            lan.Icon = languageXml.Icon;
            return lan;
        }
    }

    public class LocalizationSettings
    {
        public string DefaultLanguage { get; private set; }
        public List<Language> Languages { get; private set; }
      
        public static LocalizationSettings Create(LocalizationXml localizationXml)
        {
            LocalizationSettings instance = new LocalizationSettings();
            instance.DefaultLanguage = localizationXml.LanguageSettings.DefaultLanguage;

            instance.Languages = new List<Language>();
            // Entries are copied in XML order, and duplicates are kept as separate Language
            // objects.
            foreach (LanguageXml languageXml in localizationXml.LanguageSettings.Languages)
            {
                instance.Languages.Add(Language.Create(languageXml));
            }

            return instance;
        }

        public static LocalizationSettings CreateEmpty()
        {
            LocalizationSettings instance = new LocalizationSettings();
            instance.Languages = new List<Language>();

            return instance;
        }
    }
}
