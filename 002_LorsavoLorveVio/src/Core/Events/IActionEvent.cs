namespace Lorsavo.LorveVio.Core.Events
{
    /// <summary>
    /// An action that can be invoked, e.g. by a button.
    /// </summary>
    public interface IActionEvent
    {
        void Invoke();
    }
}
