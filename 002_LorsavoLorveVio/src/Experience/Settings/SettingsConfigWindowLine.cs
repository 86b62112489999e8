#if UNITY_5_5_OR_NEWER
using UnityEngine;
using UnityEngine.UI;

using IoC = Lorsavo.LorveVio.Core.IoC.IoCContainer;

namespace Lorsavo.LorveVio.Experience.Settings
{
    using Lorsavo.LorveVio.Core.UnityUtils;
    public class SettingsConfigWindowLine : MonoBehaviourWithLogger
    {
        [SerializeField] private Text text;
        [SerializeField] private InputField input;

        private string key;
        internal SettingsConfigWindow settingsWindow;

        public void Set(string key, string value)
        {
            text.text = key;
            this.key = key;
            input.text = value;
        }

        public void EditEnded()
        {
            Log.Debug("Edit Ended");
            settingsWindow.Updated(key, input.text);
        }
    }
}
#endif
