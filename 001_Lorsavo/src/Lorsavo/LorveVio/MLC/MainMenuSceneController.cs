/*
 * Decides whether the main menu appears at all. Initialize acquires a MainMenuLayer only when the
 * scene holds more than one scene. With a layer, Show adds a header, shows the layer and pushes
 * the hide action onto the history stack. Without a layer, Show goes straight to the first scene.
 */
using Lorsavo.LorveVio.MLC.UI;

namespace Lorsavo.LorveVio.MLC {
    public class MainMenuSceneController {
        private ILorveVioSetup lorveVioSetup;
        private LayerStackManager layerStackManager;
        private HistoryStack historyStack;
        private global::MainMenuScene mainMenuScene;

        private IHeaderBarController headerController;
        private ActionHideLayer hideAction;

        public MainMenuSceneController(ILorveVioSetup lorveVioSetup, LayerStackManager layerStackManager, HistoryStack historyStack) {
            this.lorveVioSetup = lorveVioSetup;
            this.layerStackManager = layerStackManager;
            this.historyStack = historyStack;

            hideAction = new ActionHideLayer(layerStackManager);
        }

        public global::MainMenuLayer Layer {
            get;
            protected set;
        }

        public void Initialize(global::MainMenuScene mainMenuScene) {

            this.mainMenuScene = mainMenuScene;
            // The count is checked only here. For example, if one scene exists at Initialize and a
            // second is added later, no layer is acquired, and UpdateButtons then does nothing
            // until Initialize runs again.
            if (mainMenuScene.SceneCount > 1 && Layer == null)
            {
                Layer = layerStackManager.AcquireLayer<global::MainMenuLayer>();
            }
        }

        /// <summary>
        /// Shows the layer 
        /// </summary>
        public void Show()
        {

            if(Layer != null)
            {
                // The header controller is acquired once, kept across shows and not released by
                // this class.
                if(headerController == null)
                {
                    headerController = lorveVioSetup.LorveVioApp.Header.AcquireHeaderController();
                    lorveVioSetup.LorveVioApp.Header.Push(headerController);
                    headerController.HideViewMenuButton();
                    headerController.HideTrackerButton();
                }

                Layer.Show(mainMenuScene);
                // The same hide-action instance is pushed on every Show.
                historyStack.Push(hideAction);
           }
            else
            {
                // With no scenes, or a null first entry, nothing is shown.
                Scene[] scenes = mainMenuScene.GetScenes();
                if (scenes.Length > 0)
                {
                    Scene firstScene = scenes[0];
                    if (firstScene != null)
                    {
                        firstScene.Show();
                    }
                }
            }
        }

        public void UpdateButtons(global::MainMenuScene scene)
        {
            if (Layer != null)
            {
                Layer.UpdateButtons(scene);
            }
        }
    }
}
