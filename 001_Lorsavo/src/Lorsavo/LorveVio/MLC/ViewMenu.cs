namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// The menu of a view, shown by the view-menu controller.
    /// </summary>
    public class ViewMenu : IEntity
    {
        public ViewMenu(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
