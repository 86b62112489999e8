/*
 * Attaches a ViewMenu to its view, then shows or hides it.
 */
namespace Lorsavo.LorveVio.MLC
{
    public interface IViewMenuController
    {
        void SetMenu(View view, ViewMenu menu);
        void Show();
        void Hide();
    }
}
