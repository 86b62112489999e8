using Lorsavo.LorveVio.MLC.DataFormat;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// This interface defines the object factory for construct the MLC model.
    /// </summary>
    public interface IModelFactory
    {
        /// <summary>
        /// Create an instance of the menu.
        /// </summary>
        /// <param name="id">The id used to initialize the <see cref="ViewMenu" />.</param>
        ViewMenu CreateMenu(string id);

        ViewMenuActionEntry CreateUserMenuActionEntry(string label);

        ViewMenuSubMenuEntry CreateUserMenuSubMenuEntry(string label);

        ActionPoint CreateActionPoint(string id);

        ARScene CreateARScene(string id, LorveVioApp lorveVioApp);

        VRScene CreateVRScene(string id, LorveVioApp lorveVioApp);

        IBuilder<IViewPoint> CreateViewPoint<T>(View view, T config);

        Model CreateModel(string id, View view);

        Slideshow CreateSlideshow(string id, string name, LorveVioApp lorveVioApp);

        SlideshowPage CreateSlideshowPage(string id, Slideshow slideshow);

        SlideshowPageRow CreateSlideshowPageRow(SlideshowPage page);

        SlideshowPageItemText CreateSlideshowPageItemText(SlideshowPageRow row);

        SlideshowPageItemImage CreateSlideshowPageItemImage(SlideshowPageRow row);

        SlideshowPageItemVideo CreateSlideshowPageItemVideo(SlideshowPageRow row);

        /// Create an instance of a target.
        Target CreateTarget(string id, ARScene scene);

        /// Create an instance of a view.
        View CreateView(string id, string name, Scene scene);
    }
}
