/*
 * One language in the settings: its code and its icon.
 */
namespace Lorsavo.LorveVio.Experience.Project
{
    public class LanguageXml
    {
        public string Code;
        public string Icon;
    }
}
