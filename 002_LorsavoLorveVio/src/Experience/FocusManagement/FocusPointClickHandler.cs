using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Experience.FocusManagement
{
    /// <summary>
    /// Focuses the focus point on its object when the object is tapped. If set, taps are ignored
    /// while the point is focused.
    /// </summary>
    [RequireComponent(typeof(FocusPoint))]
    public class FocusPointClickHandler : TapBehaviour
    {
        [SerializeField]
        private bool disableHandlerOnFocused = true;

        [Inject]
        protected MatchMaker matchMaker;

        public void SetDisableHandlerOnFocused(bool disable)
        {
            disableHandlerOnFocused = disable;
        }

        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
        }

        public override void OnTap(PointerEventData eventData)
        {
            var focusManager = matchMaker.GetSingle<FocusManager>();
            var focusPoint = GetComponent<FocusPoint>();
            if (focusManager == null || (disableHandlerOnFocused && focusManager.GetCurrentFocusPointReference() == focusPoint))
            {
                return;
            }

            focusManager.Focus(focusPoint);
        }
    }
}
