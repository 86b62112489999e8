/*
 * Action kinds recorded when an entity is logged to a session.
 */
namespace Lorsavo.LorveVio.MLC.Session
{
    public enum ActionType
    {
        Show = 0,
        Hide = 1,
        Custom = 2
    }
}
