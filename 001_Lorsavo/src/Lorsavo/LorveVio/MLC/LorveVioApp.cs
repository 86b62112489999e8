/*
 * The loaded app: its scenes, the main menu over them, the header, footer and view menu that hand
 * out their controllers, and the loading screen shown while a scene waits for its models.
 */
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.MLC.UI;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class LorveVioApp
    {
        private static readonly Lorsavo.LorveVio.Core.Logger.ILogger Log = LoggerFactory.GetLoggerForClass();

        private readonly SceneManager sceneManager;
        private readonly GameObject loadingScreen;

        public LorveVioApp(SceneManager sceneManager, GameObject loadingScreen)
        {
            this.sceneManager = sceneManager;
            this.loadingScreen = loadingScreen;
            Scenes = new EntityCollection<Scene>();
            Header = new MLHeaderBar();
            Footer = new MLFooterBar();
            ViewMenu = new MLViewMenu();
        }

        public global::MainMenuScene MainMenuScene { get; set; }

        public EntityCollection<Scene> Scenes { get; private set; }

        public Scene ActiveScene
        {
            get { return sceneManager.ActiveScene; }
        }

        public MLHeaderBar Header { get; private set; }

        public MLFooterBar Footer { get; private set; }

        public MLViewMenu ViewMenu { get; private set; }

        public void ShowLoadingScreen()
        {
            Log.Info("Show loading screen");
            if (loadingScreen != null)
            {
                loadingScreen.SetActive(true);
            }
        }

        public void HideLoadingScreen()
        {
            Log.Info("Hide loading screen");
            if (loadingScreen != null)
            {
                loadingScreen.SetActive(false);
            }
        }
    }
}
