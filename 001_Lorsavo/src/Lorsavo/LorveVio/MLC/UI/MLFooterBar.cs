namespace Lorsavo.LorveVio.MLC.UI
{
    /// <summary>
    /// The footer bar; it hands out footer controllers and shows the last one pushed.
    /// </summary>
    public class MLFooterBar : MLBar<IFooterBarController>
    {
        public MLFooterBar() : base(c => c.Show(), c => c.Hide())
        {
        }

        public IFooterBarController AcquireFooterController()
        {
            return new FooterController();
        }
    }
}
