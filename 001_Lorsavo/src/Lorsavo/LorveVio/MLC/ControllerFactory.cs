/*
 * Creates the controllers of the app model (the members of IControllerFactory the app config
 * uses, and the meeting notes' controller).
 */
namespace Lorsavo.LorveVio.MLC
{
    public class ControllerFactory
    {
        private readonly ILorveVioSetup lorveVioSetup;
        private readonly SceneManager sceneManager;
        private readonly LayerStackManager layerStackManager;
        private readonly HistoryStack historyStack;

        public ControllerFactory(ILorveVioSetup lorveVioSetup, SceneManager sceneManager, LayerStackManager layerStackManager, HistoryStack historyStack)
        {
            this.lorveVioSetup = lorveVioSetup;
            this.sceneManager = sceneManager;
            this.layerStackManager = layerStackManager;
            this.historyStack = historyStack;
        }

        public MainMenuSceneController CreateMainMenuSceneController(global::MainMenuScene mainMenuScene)
        {
            return new MainMenuSceneController(lorveVioSetup, layerStackManager, historyStack);
        }

        public ARSceneController CreateARSceneController(ARScene scene)
        {
            return new ARSceneController(sceneManager, layerStackManager, historyStack);
        }

        public VRSceneController CreateVRSceneController(VRScene scene)
        {
            return new VRSceneController(sceneManager, layerStackManager, historyStack);
        }

        public Session.MeetingNotesController CreateMeetingNotesController(Session.MeetingNotes meetingNotes)
        {
            return new Session.MeetingNotesController(layerStackManager, historyStack);
        }
    }
}
