/*
 * Creates the menu, view menu, header bar and footer bar, one method each.
 */
using Lorsavo.LorveVio.MLC.UI;

namespace Lorsavo.LorveVio.MLC
{
    public interface IMenuFactory
    {
        MLMenu CreateMLMenu();

        MLViewMenu CreateMLViewMenu();

        MLHeaderBar CreateMLHeaderBar();

        MLFooterBar CreateMLFooterBar();
    }
}
