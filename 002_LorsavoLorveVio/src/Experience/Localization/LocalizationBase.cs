using System.Globalization;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Experience.Localization
{
    /// <summary>
    /// A behaviour that shows localized content: Awake fills its [Inject] fields, and each time it is
    /// enabled it is handed the user's language (the language the repositories localize by).
    /// </summary>
    public abstract class LocalizationBase : MonoBehaviourWithLogger
    {
        protected void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
        }

        protected void OnEnable()
        {
            HandleLanguageChanged(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        }

        protected void OnDisable()
        {
        }

        protected abstract void HandleLanguageChanged(string languageCode);
    }
}
