#define UNITY_5_5_OR_NEWER
#if UNITY_5_5_OR_NEWER
using UnityEngine;
using Lorsavo.LorveVio.Core.Settings;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;

using IoC = Lorsavo.LorveVio.Core.IoC.IoCContainer;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class SettingsConfigWindow : WindowBehaviour
    {
        [SerializeField]
        private SettingsConfigWindowLine configLine;

        [Core.IoC.Inject]
        protected Core.Settings.Settings settings;

        protected override void Awake()
        {
            base.Awake();
            IoC.Instance.BuildUp(this);

            configLine.gameObject.SetActive(false);
            foreach (var entry in settings.GetAllSettings())
            { 
                var newLine = GameObject.Instantiate(configLine.gameObject).GetComponent<SettingsConfigWindowLine>();
                newLine.settingsWindow = this;
                newLine.transform.SetParent(configLine.transform.parent);
                newLine.transform.localScale = Vector3.one;
                newLine.gameObject.SetActive(true);
                newLine.Set(entry.Key, entry.Value);
            }
        }

        internal void Updated(string key, string value)
        {
            settings.SetString(key, value);
        }

        public void Save()
        {
            settings.Save();
        }
    }
}
#endif
