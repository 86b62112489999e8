/*
 * Creates the controllers of the app model. The scene, main-menu and meeting-notes controllers get
 * the services they run on; the others take their model.
 */
using Lorsavo.LorveVio.MLC.Browser;
using Lorsavo.LorveVio.MLC.Graphs.Renderers;
using Lorsavo.LorveVio.MLC.Localization;
using Lorsavo.LorveVio.MLC.Settings;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Every Create call builds a new controller and nothing is cached; the services held here are
    /// shared by all the scene, menu and meeting-notes controllers it creates.
    /// </summary>
    public class ControllerFactory : IControllerFactory
    {
        /// <summary>
        /// The setup object reaches only the main-menu controller.
        /// </summary>
        private readonly ILorveVioSetup lorveVioSetup;
        private readonly SceneManager sceneManager;
        /// <summary>
        /// The layer stack manager is where the scene and meeting-notes controllers get their
        /// layers; AR scenes, for example, acquire a SceneLayer from it.
        /// </summary>
        private readonly LayerStackManager layerStackManager;
        /// <summary>
        /// This history stack is shared, so actions recorded by one controller can be undone from
        /// another.
        /// </summary>
        private readonly HistoryStack historyStack;

        public ControllerFactory(ILorveVioSetup lorveVioSetup, SceneManager sceneManager, LayerStackManager layerStackManager, HistoryStack historyStack)
        {
            this.lorveVioSetup = lorveVioSetup;
            this.sceneManager = sceneManager;
            this.layerStackManager = layerStackManager;
            this.historyStack = historyStack;
        }

        /// <summary>
        /// The menu controller is built from the shared services alone.
        /// </summary>
        public MainMenuSceneController CreateMainMenuSceneController(global::MainMenuScene mainMenuScene)
        {
            return new MainMenuSceneController(lorveVioSetup, layerStackManager, historyStack);
        }

        public LorveVioAppController CreateLorveVioAppController(LorveVioApp lorveVioApp)
        {
            return new LorveVioAppController(lorveVioApp);
        }

        public TreeRendererController CreateTreeRendererController(TreeRenderer treeRenderer)
        {
            return new TreeRendererController(treeRenderer);
        }

        public GridMenuRendererController CreateGridMenuRendererController(GridMenuRenderer gridMenuRenderer)
        {
            return new GridMenuRendererController(gridMenuRenderer);
        }

        public ViewController CreateViewController(View view)
        {
            return new ViewController(view);
        }

        public ModelController CreateModelController(Model model)
        {
            return new ModelController(model);
        }

        public IViewPointController CreateViewPointController(IViewPoint viewPoint)
        {
            // A new ViewPointController is built with no arguments.
            return new ViewPointController();
        }

        public FileBrowserController CreateFileBrowserController(FileBrowser fileBrowser)
        {
            return new FileBrowserController(fileBrowser);
        }

        public SlideshowController CreateSlideshowController(Slideshow slideshow)
        {
            return new SlideshowController(slideshow);
        }

        public LanguageSelectorPopupController CreateLanguageSelectorController(LanguageSelectorPopup languageSelectorPopup)
        {
            return new LanguageSelectorPopupController(languageSelectorPopup);
        }

        public SettingsScreenController CreateSettingsScreenController(SettingsScreen settingsScreen)
        {
            return new SettingsScreenController(settingsScreen);
        }

        public ARSceneController CreateARSceneController(ARScene scene)
        {
            // Both scene controller kinds receive the same three services; ARSceneController sets
            // its camera's clip planes from its scene when that scene's values are above zero.
            return new ARSceneController(sceneManager, layerStackManager, historyStack);
        }

        public VRSceneController CreateVRSceneController(VRScene scene)
        {
            return new VRSceneController(sceneManager, layerStackManager, historyStack);
        }

        public Session.MeetingNotesController CreateMeetingNotesController(Session.MeetingNotes meetingNotes)
        {
            // Meeting notes run on the layer stack and history like the scene controllers, but
            // without the scene manager.
            return new Session.MeetingNotesController(layerStackManager, historyStack);
        }
    }
}
