/*
 * One factory creates every controller, with one method per model type. Each method takes the
 * model object and returns the controller for it, so construction can be replaced behind a single
 * interface. The viewpoint method returns the IViewPointController interface, so any
 * implementation of that interface may be supplied.
 */
using Lorsavo.LorveVio.MLC.Browser;
using Lorsavo.LorveVio.MLC.Graphs.Renderers;
using Lorsavo.LorveVio.MLC.Localization;
using Lorsavo.LorveVio.MLC.Session;
using Lorsavo.LorveVio.MLC.Settings;

namespace Lorsavo.LorveVio.MLC
{
    public interface IControllerFactory
    {
        LorveVioAppController CreateLorveVioAppController(LorveVioApp lorveVioApp);
        /// <summary>
        /// global:: makes MainMenuScene resolve from the global namespace instead of any Lorsavo
        /// namespace.
        /// </summary>
        MainMenuSceneController CreateMainMenuSceneController(global::MainMenuScene mainMenuScene);
        TreeRendererController CreateTreeRendererController(TreeRenderer treeRenderer);
        GridMenuRendererController CreateGridMenuRendererController(GridMenuRenderer gridMenuRenderer);
        ARSceneController CreateARSceneController(ARScene scene);
        VRSceneController CreateVRSceneController(VRScene scene);
        ViewController CreateViewController(View view);
        ModelController CreateModelController(Model model);
        IViewPointController CreateViewPointController(IViewPoint viewPoint);
        FileBrowserController CreateFileBrowserController(FileBrowser fileBrowser);
        SlideshowController CreateSlideshowController(Slideshow slideshow);
        LanguageSelectorPopupController CreateLanguageSelectorController(
            LanguageSelectorPopup languageSelectorPopup);

        MeetingNotesController CreateMeetingNotesController(MeetingNotes meetingNotes);
        SettingsScreenController CreateSettingsScreenController(SettingsScreen settingsScreen);
    }
}
