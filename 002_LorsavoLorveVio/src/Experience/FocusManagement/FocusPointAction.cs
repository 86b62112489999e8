using System;
using Lorsavo.LorveVio.Core.Events;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.FocusManagement
{
    /// <summary>
    /// Focuses the focus camera on a focus point, or unfocuses it when no point is set.
    /// </summary>
    [Serializable]
    public class FocusPointAction : ActionEventWithIoC
    {
        [Inject]
        protected MatchMaker matchMaker;

        [SerializeField]
        private FocusPoint focusPoint;

        public override void Invoke()
        {
            base.Invoke();

            var focusManager = matchMaker.GetSingle<FocusManager>();
            if (focusManager == null)
            {
                return;
            }

            if (focusPoint != null)
            {
                focusManager.Focus(focusPoint);
            }
            else
            {
                focusManager.UnFocus();
            }
        }
    }
}
