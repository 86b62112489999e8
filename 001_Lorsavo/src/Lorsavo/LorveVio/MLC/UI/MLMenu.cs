namespace Lorsavo.LorveVio.MLC.UI
{
    /// <summary>
    /// The menu of the app.
    /// </summary>
    public class MLMenu
    {
    }
}
