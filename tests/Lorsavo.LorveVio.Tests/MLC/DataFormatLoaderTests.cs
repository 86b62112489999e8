/*
 * Parses an inline XML config with XmlDataFormatLoader into a LorveVioApp, using the model and
 * controller factories only through their interfaces. The test then walks the result: the scene
 * and controller types chosen by each scene's type attribute, and the links from model to view to
 * scene to app. It also checks the model attributes, view order and the main menu's scene
 * references.
 */
using System.Linq;
using Lorsavo.LorveVio.MLC;
using Xunit;

namespace Lorsavo.LorveVio.Tests.MLC
{
    public class DataFormatLoaderTests : EngineTest
    {
        [Fact]
        public void AConfigLoadsThroughTheFactoryInterfaces()
        {
            const string xml = "<mlc>"
                + "<scene id='lab' name='Lab' type='AR'><view id='bench' name='Bench'>"
                + "<model id='engine' src='models/engine.bundle' type='Toon' load='StartUp'/></view></scene>"
                + "<scene id='hall' type='VR'><view id='front' name='Front'/><view id='back' name='Back'/></scene>"
                + "<main-menu><scene-ref id='hall'/></main-menu></mlc>";
            IModelFactory models = new ModelFactory(null);
            IControllerFactory controllers = new ControllerFactory(null, new SceneManager(), null, new HistoryStack());

            IDataFormatLoader loader = new XmlDataFormatLoader(xml, new LorveVioApp(new SceneManager(), null), models, controllers, null);
            LorveVioApp app = loader.LoadLorveVioApp();

            // type='AR' yields an ARScene with an ARSceneController; type='VR' below yields the VR
            // pair.
            var lab = Assert.IsType<ARScene>(app.Scenes.Get("lab"));
            Assert.IsType<ARSceneController>(lab.Controller);
            Assert.Same(app, lab.LorveVioApp);
            Model engine = lab.Views.Get("bench").Models.Get("engine");
            Assert.Same(lab, engine.View.Scene);
            Assert.Equal("models/engine.bundle", engine.UnityModel.ResourceId);
            Assert.Equal(ModelType.Toon, engine.UnityModel.ModelType);
            Assert.Equal(ModelLoadLevel.StartUp, engine.LoadLevel);

            var hall = Assert.IsType<VRScene>(app.Scenes.Get("hall"));
            Assert.IsType<VRSceneController>(hall.Controller);
            // The hall scene has no name attribute, so its Name is its id.
            Assert.Equal("hall", hall.Name);
            Assert.Equal(new[] { "Front", "Back" }, hall.Views.Select(v => v.Name));
            Assert.Equal(new[] { hall }, app.MainMenuScene.GetScenes());
        }
    }
}
