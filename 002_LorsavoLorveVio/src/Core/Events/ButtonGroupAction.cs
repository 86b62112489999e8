using System;
using Lorsavo.LorveVio.Experience.UI;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Events
{
    /// <summary>
    /// Toggles a button group: fades it in when it is hidden, out when it is shown.
    /// </summary>
    [Serializable]
    public class ButtonGroupAction : IActionEvent
    {
        [SerializeField]
        private ButtonGroupFader buttonGroup;

        public void Invoke()
        {
            if (buttonGroup.IsShown)
            {
                buttonGroup.FadeOut();
            }
            else
            {
                buttonGroup.FadeIn();
            }
        }
    }
}
