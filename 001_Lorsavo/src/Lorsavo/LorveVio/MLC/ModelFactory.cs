/*
 * Creates the entities of the app model: each holds what its factory method is given.
 */
using Lorsavo.LorveVio.MLC.DataFormat;
using Lorsavo.LorveVio.MLC.Session;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Each method only calls a constructor; the session manager passed in is its only state.
    /// </summary>
    public class ModelFactory : IModelFactory
    {
        /// <summary>
        /// Only the AR and VR scenes receive this session manager; no other entity created here
        /// does.
        /// </summary>
        private readonly ISessionManager sessionManager;

        public ModelFactory(ISessionManager sessionManager)
        {
            this.sessionManager = sessionManager;
        }

        public ViewMenu CreateMenu(string id)
        {
            return new ViewMenu(id);
        }

        public ViewMenuActionEntry CreateUserMenuActionEntry(string label)
        {
            return new ViewMenuActionEntry(label);
        }

        public ViewMenuSubMenuEntry CreateUserMenuSubMenuEntry(string label)
        {
            return new ViewMenuSubMenuEntry(label);
        }

        public ActionPoint CreateActionPoint(string id)
        {
            return new ActionPoint(id);
        }

        /// <summary>
        /// The scene is linked to the app and the shared session manager; adding it to the app's
        /// Scenes is left to the caller.
        /// </summary>
        public ARScene CreateARScene(string id, LorveVioApp lorveVioApp)
        {
            return new ARScene(id, lorveVioApp, sessionManager);
        }

        public VRScene CreateVRScene(string id, LorveVioApp lorveVioApp)
        {
            return new VRScene(id, lorveVioApp, sessionManager);
        }

        /// <summary>
        /// Returns a builder, not a view point: Instance stays null until Create is called, and the
        /// config stays on the builder's Config for the caller that knows T.
        /// </summary>
        public IBuilder<IViewPoint> CreateViewPoint<T>(View view, T config)
        {
            return new ViewPointBuilder<T>(view, config);
        }

        /// <summary>
        /// A new model loads at SceneShow until its LoadLevel is changed, and has no Unity model
        /// until one is set.
        /// </summary>
        public Model CreateModel(string id, View view)
        {
            return new Model(id, view);
        }

        /// <summary>
        /// Pages, rows and items each take their parent, so a slideshow is built top down:
        /// slideshow, then page, then row, then text, image or video items.
        /// </summary>
        public Slideshow CreateSlideshow(string id, string name, LorveVioApp lorveVioApp)
        {
            return new Slideshow(id, name, lorveVioApp);
        }

        public SlideshowPage CreateSlideshowPage(string id, Slideshow slideshow)
        {
            return new SlideshowPage(id, slideshow);
        }

        public SlideshowPageRow CreateSlideshowPageRow(SlideshowPage page)
        {
            return new SlideshowPageRow(page);
        }

        public SlideshowPageItemText CreateSlideshowPageItemText(SlideshowPageRow row)
        {
            return new SlideshowPageItemText(row);
        }

        public SlideshowPageItemImage CreateSlideshowPageItemImage(SlideshowPageRow row)
        {
            return new SlideshowPageItemImage(row);
        }

        public SlideshowPageItemVideo CreateSlideshowPageItemVideo(SlideshowPageRow row)
        {
            return new SlideshowPageItemVideo(row);
        }

        /// <summary>
        /// Targets are only created for AR scenes; the parameter type keeps them off VR scenes.
        /// </summary>
        public Target CreateTarget(string id, ARScene scene)
        {
            return new Target(id, scene);
        }

        /// <summary>
        /// The view is tied to its scene, and its id and name become those of any view point built
        /// for it.
        /// </summary>
        public View CreateView(string id, string name, Scene scene)
        {
            return new View(id, name, scene);
        }
    }
}
