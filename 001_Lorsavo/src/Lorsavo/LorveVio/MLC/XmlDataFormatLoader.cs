/*
 * Builds the app model and its controllers from the app config XML (includes already expanded):
 *   <mlc>
 *     <scene id="..." name="..." type="AR|VR" load-async="false" near="0.1" far="100">
 *       <view id="..." name="...">
 *         <model id="..." src="bundle resource" type="Virtual|Real|RealOverDraw|Toon" load="StartUp|SceneShow|..."/>
 *       </view>
 *     </scene>
 *     <main-menu><scene-ref id="..."/></main-menu>
 *   </mlc>
 * The main menu lists the referenced scenes in that order, or every scene when it is absent.
 */
using System;
using System.Xml.Linq;

namespace Lorsavo.LorveVio.MLC
{
    public class XmlDataFormatLoader : IDataFormatLoader
    {
        private readonly string xml;
        private readonly LorveVioApp app;
        private readonly IModelFactory modelFactory;
        private readonly IControllerFactory controllerFactory;
        private readonly IModelManager modelManager;

        /// <summary>
        /// The app is filled with what the config holds and returned by LoadLorveVioApp.
        /// </summary>
        public XmlDataFormatLoader(string xml, LorveVioApp app, IModelFactory modelFactory, IControllerFactory controllerFactory, IModelManager modelManager)
        {
            this.xml = xml;
            this.app = app;
            this.modelFactory = modelFactory;
            this.controllerFactory = controllerFactory;
            this.modelManager = modelManager;
        }

        /// <summary>
        /// Parses the whole config in one pass and fills the app passed to the constructor, which
        /// is also the object returned.
        /// </summary>
        public LorveVioApp LoadLorveVioApp()
        {
            XElement root = XDocument.Parse(xml).Root;
            // Descendants finds scene elements at any depth below the root, not only its direct
            // children.
            foreach (XElement sceneElement in root.Descendants("scene"))
            {
                // Scenes are added in document order, and that is the order the main menu uses
                // when main-menu is absent.
                app.Scenes.Add(LoadScene(sceneElement, app));
            }

            // global:: selects the MainMenuScene type in the global namespace rather than any type
            // of that name inside this namespace.
            var mainMenuScene = new global::MainMenuScene();
            XElement menu = root.Element("main-menu");
            if (menu == null)
            {
                app.Scenes.ForEach(mainMenuScene.AddScene);
            }
            else
            {
                foreach (XElement sceneRef in menu.Elements("scene-ref"))
                {
                    // An id that Get does not resolve stops loading with a FormatException; scenes
                    // already added to the app stay in it.
                    Scene scene = app.Scenes.Get((string)sceneRef.Attribute("id"));
                    if (scene == null)
                    {
                        throw new FormatException("The main menu names an unknown scene: " + (string)sceneRef.Attribute("id"));
                    }
                    mainMenuScene.AddScene(scene);
                }
            }

            // Controllers are assigned only after every scene is parsed, and each scene gets its
            // Controller just before its Initialize is called.
            foreach (Scene scene in app.Scenes)
            {
                var arScene = scene as ARScene;
                // Any scene that is not an ARScene is cast to VRScene; LoadScene creates scenes
                // only through CreateARScene or CreateVRScene.
                scene.Controller = arScene != null
                    ? controllerFactory.CreateARSceneController(arScene)
                    : controllerFactory.CreateVRSceneController((VRScene)scene);
                scene.Initialize();
            }

            // The main menu scene is initialized last, after every scene it lists has its
            // controller.
            mainMenuScene.Controller = controllerFactory.CreateMainMenuSceneController(mainMenuScene);
            mainMenuScene.Initialize();
            app.MainMenuScene = mainMenuScene;
            return app;
        }

        private Scene LoadScene(XElement element, LorveVioApp app)
        {
            string id = (string)element.Attribute("id");
            // Only the exact string "AR" makes an AR scene; a missing type, "ar" or any other
            // value yields a VR scene.
            Scene scene = (string)element.Attribute("type") == "AR"
                ? (Scene)modelFactory.CreateARScene(id, app)
                : modelFactory.CreateVRScene(id, app);
            // Missing attributes fall back: name to the id, load-async to false, near and far to
            // 0. A value XLinq cannot convert, such as near="abc", throws FormatException.
            scene.Name = (string)element.Attribute("name") ?? id;
            scene.LoadAsync = (bool?)element.Attribute("load-async") ?? false;
            scene.NearPlane = (float?)element.Attribute("near") ?? 0f;
            scene.FarPlane = (float?)element.Attribute("far") ?? 0f;

            foreach (XElement viewElement in element.Elements("view"))
            {
                // View and model ids and names are passed on as read, so a missing attribute
                // arrives as null.
                View view = modelFactory.CreateView((string)viewElement.Attribute("id"), (string)viewElement.Attribute("name"), scene);
                foreach (XElement modelElement in viewElement.Elements("model"))
                {
                    Model model = modelFactory.CreateModel((string)modelElement.Attribute("id"), view);
                    // A missing type gives ModelType.Virtual and a missing load gives
                    // ModelLoadLevel.SceneShow.
                    model.UnityModel = new UnityModel((string)modelElement.Attribute("src"),
                        Parse((string)modelElement.Attribute("type"), ModelType.Virtual), modelManager);
                    model.LoadLevel = Parse((string)modelElement.Attribute("load"), ModelLoadLevel.SceneShow);
                    view.Models.Add(model);
                }
                scene.Views.Add(view);
            }
            return scene;
        }

        private static T Parse<T>(string value, T fallback)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name not in T:
            // type="virtual" fails where "Virtual" works.
            return value == null ? fallback : (T)Enum.Parse(typeof(T), value);
        }
    }
}
