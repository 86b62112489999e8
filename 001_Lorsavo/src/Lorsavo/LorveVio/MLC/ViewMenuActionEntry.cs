namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// An entry of a view menu that runs an action.
    /// </summary>
    public class ViewMenuActionEntry
    {
        public ViewMenuActionEntry(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }
}
