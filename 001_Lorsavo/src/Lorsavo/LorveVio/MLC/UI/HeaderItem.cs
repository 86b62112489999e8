namespace Lorsavo.LorveVio.MLC.UI
{
    /// <summary>
    /// One entry of the header's path.
    /// </summary>
    public class HeaderItem
    {
        public HeaderItem(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }
}
