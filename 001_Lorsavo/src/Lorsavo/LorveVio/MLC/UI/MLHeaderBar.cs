namespace Lorsavo.LorveVio.MLC.UI
{
    /// <summary>
    /// The header bar; it hands out header controllers and shows the last one pushed.
    /// </summary>
    public class MLHeaderBar : MLBar<IHeaderBarController>
    {
        public MLHeaderBar() : base(c => c.Show(), c => c.Hide())
        {
        }

        public IHeaderBarController AcquireHeaderController()
        {
            return new HeaderController();
        }
    }
}
