namespace Lorsavo.LorveVio.MLC.UI
{
    /// <summary>
    /// The view menu; it hands out view-menu controllers and shows the last one pushed.
    /// </summary>
    public class MLViewMenu : MLBar<IViewMenuController>
    {
        public MLViewMenu() : base(c => c.Show(), c => c.Hide())
        {
        }

        public IViewMenuController AcquireViewMenuController()
        {
            return new ViewMenuController();
        }
    }
}
