namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// The controller of a view.
    /// </summary>
    public class ViewController
    {
        public ViewController(View view)
        {
            View = view;
        }

        public View View { get; private set; }
    }
}
