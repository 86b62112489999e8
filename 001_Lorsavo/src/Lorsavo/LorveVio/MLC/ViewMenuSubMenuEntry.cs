namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// An entry of a view menu that opens a sub menu.
    /// </summary>
    public class ViewMenuSubMenuEntry
    {
        public ViewMenuSubMenuEntry(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }
}
