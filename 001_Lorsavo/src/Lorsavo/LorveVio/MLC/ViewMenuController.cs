namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Holds the menu shown for a view and whether it is shown.
    /// </summary>
    public class ViewMenuController : IViewMenuController
    {
        public bool IsVisible { get; private set; }

        public View View { get; private set; }

        public ViewMenu Menu { get; private set; }

        public void SetMenu(View view, ViewMenu menu)
        {
            View = view;
            Menu = menu;
        }

        public void Show() { IsVisible = true; }

        public void Hide() { IsVisible = false; }
    }
}
