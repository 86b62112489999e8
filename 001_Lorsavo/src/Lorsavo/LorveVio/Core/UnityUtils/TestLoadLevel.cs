/*
 * Shows a debug button that fades to a chosen scene. Awake injects the MatchMaker and registers a
 * checker; when a SceneFader appears, the handler stores it. From then on OnGUI draws the button
 * instead of a warning label.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Experience.Scene;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public class TestLoadLevel : MonoBehaviour
    {
        private void Awake()
        {
            // require dependencies automatically b init
            IoCContainer.Instance.BuildUp(this);
            matchMaker.AddModuleChecker<SceneFader>(HandlerSceneFaderAppeared);
        }

        #region Debug Output
         void OnGUI()
        {
            // This is a bottom-left strip, 20% of the screen width and 10% of its height; on
            // 1920x1080 it is x 0, y 972, 384 by 108 pixels.
            Rect buttonPosition = new Rect(0, Screen.height * 0.9f, Screen.width * 0.2f, Screen.height * 0.1f);

            if (sceneFader != null)
            {
                if (GUI.Button(buttonPosition, "load level\n" + levelName))
                {
                    // With an empty level name the button still shows, but clicking it does
                    // nothing.
                    if (!string.IsNullOrEmpty(levelName))
                    {
                        sceneFader.FadeToScene(levelName);
                    }
                }
            }
            else {
				GUI.Label (buttonPosition, "scenefader missing!");
			}
        }
        #endregion
        #region Editor Exposed Properties
        [SerializeField]
        [Experience.Scene.SceneNameProperty]
        string levelName;
        #endregion
        #region Dependency Injection
        [Inject]
        protected MatchMaker matchMaker;

        SceneFader sceneFader;

        private void HandlerSceneFaderAppeared(object sender, MatchMakerArgs e)
        {
            sceneFader = (SceneFader)e.Object;
        }

        #endregion
    }
}
