/*
 * Starting the app from apps/two-scenes.xml registers a SceneManager as ISceneManager and a
 * project setup whose station ID is "Undefined" when none is configured.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Experience.Project;
using Lorsavo.LorveVio.Experience.Scene;
using Lorsavo.LorveVio.Tests.Start;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Scenes
{
    public class SetupServicesTests : StartTest
    {
        [Fact]
        public void TheStartRegistersTheSceneManagerAndTheProjectSetup()
        {
            Start("apps/two-scenes.xml", false);

            Assert.IsType<Experience.Scene.SceneManager>(IoCContainer.Instance.Resolve<ISceneManager>());
            Assert.Equal("Undefined", IoCContainer.Instance.Resolve<IProjectSetup>().GetCurrentStationID());
        }
    }
}
