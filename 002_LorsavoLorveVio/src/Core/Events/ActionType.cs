namespace Lorsavo.LorveVio.Core.Events
{
    /// <summary>
    /// The kind of action a <see cref="GenericActionEvent"/> runs.
    /// </summary>
    public enum ActionType
    {
        DebugAction,
        ChangeState,
        FocusPoint,
        OpenHotspot,
        ToggleButtonGroup,
        UnityEvent,
        WebViewAction
    }
}
