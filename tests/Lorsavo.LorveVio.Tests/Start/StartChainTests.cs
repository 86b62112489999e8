/*
 * Checks the player's start chain from a built start scene. It covers which menu or scene each
 * sample config shows, what happens when config loading is turned off or fails, and when the
 * initialized event fires. It also checks how Unity log messages reach the setup logger, how
 * project settings are read or replaced by fallbacks, and how xml-include files are merged into
 * one config.
 */
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.MLC;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Start
{
    public class StartChainTests : StartTest
    {
        [Fact]
        public void TwoSceneConfigShowsTheMainMenuWithOneButtonPerScene()
        {
            Start("apps/two-scenes.xml");

            Assert.True(scene.AppScene.activeSelf);
            Assert.Equal(1, Count("Show MainMenuScene"));
            Assert.Equal(new[] { "Workshop", "Showroom" }, MenuButtons());
            Assert.Null(App.ActiveScene);
        }

        [Fact]
        public void OneSceneConfigShowsThatScene()
        {
            Scene visible = null;
            // The hook runs before Start and subscribes to the first scene's visible event as soon
            // as the app is loaded; by the time Start returns after 60 frames, the event has
            // already fired.
            Start("apps/one-scene.xml", true, s => s.Setup.LorveVioAppLoadedEvent += (o, e) =>
                s.Setup.LorveVioApp.Scenes[0].SceneVisibleEvent += (sender, args) => visible = args.Scene);

            Assert.Equal(1, Count("Show scene with id: showroom"));
            Assert.Same(App.Scenes.Get("showroom"), visible);
            Assert.Same(visible, App.ActiveScene);
        }

        [Fact]
        public void WithoutLoadConfigTheChainStopsAndTheSceneStaysInactive()
        {
            Start("apps/two-scenes.xml", false);

            Assert.True(scene.Setup.IsInitialized);
            Assert.Null(App);
            Assert.False(scene.AppScene.activeSelf);
            Assert.Equal(0, Count("Show MainMenuScene"));
        }

        [Fact]
        public void AConfigThatDoesNotReadIsLoggedAndNothingShows()
        {
            // The main menu refers to a scene id that no file defines, and the test expects the
            // config load to fail and be logged once.
            File.WriteAllText(Repo("apps/broken.xml"), "<mlc><main-menu><scene-ref id=\"nowhere\"/></main-menu></mlc>");

            Start("apps/broken.xml");

            Assert.Equal(1, Count("Can not load the app config apps/broken.xml"));
            Assert.Null(App);
            Assert.False(scene.AppScene.activeSelf);
        }

        [Fact]
        public void InitializedEventWaitsForTheLoginScreenToWake()
        {
            bool loginAwake = false;
            // Built directly instead of through StartTest.Start so the handler is attached before
            // Start; IsInitialized is still false right after Start, so initialization ends on a
            // later frame.
            var built = Lorsavo.LorveVio.Player.StartScene.Build("apps/two-scenes.xml", false);
            // Records whether the loginScreen child is inactive at the moment the event fires.
            built.Setup.InitializedEvent += (o, e) => loginAwake = !built.LoginScreen.transform.Find("loginScreen").gameObject.activeSelf;
            built.Start();
            Assert.False(built.Setup.IsInitialized);
            Host.Step(5);

            Assert.True(loginAwake);
            Assert.True(IoCContainer.Instance.CanResolve<LayerStackManager>());
        }

        [Fact]
        public void UnityLogReachesTheSetupLoggerOnceWithoutLooping()
        {
            Start("apps/two-scenes.xml", false);
            // Start-up messages are cleared so only the two calls below are counted.
            log.Clear();

            Debug.LogWarning("disk low");
            Debug.LogError("disk gone");

            Assert.Equal(new[] { "disk low", "WARN [LorveVioSetupBehaviour] disk low" }, log.Take(2));
            Assert.Equal(1, Count("ERROR [LorveVioSetupBehaviour] disk gone"));
            // Each message appears once raw and once with the setup logger's prefix, four lines in
            // all, so the forwarded copy is not forwarded again.
            Assert.Equal(4, log.Count);
        }

        [Fact]
        public void ProjectSettingsAreReadFromTheRepository()
        {
            Start("apps/two-scenes.xml", false);

            Assert.Equal(1, scene.Setup.ProjectSettings.CustomerId);
            Assert.Equal(7, scene.Setup.ProjectSettings.ExperienceId);
            Assert.False(scene.Setup.ProjectSettings.EnableAppUpdate);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{ \"experienceId\": ")]
        public void MissingOrBrokenProjectSettingsGiveTheFallback(string json)
        {
            File.Delete(Repo("project-settings.json"));
            // The null case leaves the file deleted, and the other case writes truncated JSON.
            if (json != null) File.WriteAllText(Repo("project-settings.json"), json);

            Start("apps/two-scenes.xml", false);

            ProjectSettings settings = scene.Setup.ProjectSettings;
            Assert.Equal(0, settings.ExperienceId);
            Assert.Equal("http://127.0.0.1:3000", settings.ServiceLocation);
            Assert.Equal("0.0.0", settings.AppVersion);
            Assert.True(settings.EnableAppUpdate);
        }

        [Fact]
        public void ConfigSplitOverTwoFilesLoadsAsOne()
        {
            Start("apps/two-scenes.xml");

            Scene workshop = App.Scenes.Get("workshop");
            Assert.IsType<ARScene>(workshop);
            Assert.Equal("models/engine.bundle", workshop.Views[0].Models[0].UnityModel.ResourceId);
            Assert.Equal(new[] { "workshop", "showroom" }, App.MainMenuScene.GetScenes().Select(s => s.Id));
        }

        [Fact]
        public void AMissingIncludeLeavesTheRestOfTheConfig()
        {
            File.Delete(Repo("apps/workshop-scene.xml"));
            // Deletes the included workshop file and turns the main-menu section into an XML
            // comment, so only the showroom scene loads and the missing include is logged once.
            File.WriteAllText(Repo("apps/one-menu.xml"), File.ReadAllText(Repo("apps/two-scenes.xml")).Replace("<main-menu>", "<!--").Replace("</main-menu>", "-->"));

            Start("apps/one-menu.xml");

            Assert.Equal(new[] { "showroom" }, App.Scenes.Select(s => s.Id));
            Assert.Equal(1, Count("Can not load the the xml-include file: apps/workshop-scene.xml"));
        }
    }
}
