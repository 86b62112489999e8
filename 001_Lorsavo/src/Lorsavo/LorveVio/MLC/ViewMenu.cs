namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// The menu of a view, shown by the view-menu controller.
    /// </summary>
    public class ViewMenu
    {
    }
}
