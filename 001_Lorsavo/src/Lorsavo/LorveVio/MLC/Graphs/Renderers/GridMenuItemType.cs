/*
 * Kinds of entry a grid menu item can hold, each with a fixed integer value.
 */
namespace Lorsavo.LorveVio.MLC.Graphs.Renderers
{
    public enum GridMenuItemType
    {
        Folder = 0,
        URL = 1,
        ARScene = 2,
        I3dScene = 3,
        Shortcut = 4,
        Slideshow = 5,
        Document = 6
    }
}
