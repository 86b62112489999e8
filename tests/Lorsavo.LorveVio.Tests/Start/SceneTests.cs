/*
 * Runs full start-ups from the sample app configs and checks scene navigation end to end. It
 * covers menu buttons that show scenes and a button list that follows added and removed scenes. It
 * also covers a scene's show and hide cycle through the history stack, the loading screen for a
 * model that cannot load, and the header and footer handover during the menu's fade. Every test
 * but the last begins 60 frames after StartTest.Start, while the last checks HistoryStack's push,
 * pop and back rules alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.MLC;
using Lorsavo.LorveVio.MLC.Session;
using Lorsavo.LorveVio.MLC.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Start
{
    public class SceneTests : StartTest
    {
        private static T Resolve<T>() where T : class { return IoCContainer.Instance.Resolve<T>(); }

        [Fact]
        public void ClickingASceneButtonShowsThatScene()
        {
            Start("apps/two-scenes.xml");
            Button showroom = Object.FindObjectOfType<MainMenuLayerBehaviour>().GetComponentsInChildren<Button>()
                .Single(b => b.GetComponentInChildren<Text>().text == "Showroom");

            showroom.onClick.Invoke();
            // Showing a scene runs over several frames, so its state is read only after 60 steps.
            Host.Step(60);

            Assert.Equal("showroom", App.ActiveScene.Id);
            Assert.Equal(EntityState.Visible, App.ActiveScene.State);
        }

        [Fact]
        public void AddingOrRemovingASceneRebuildsTheButtons()
        {
            Start("apps/two-scenes.xml");
            MainMenuScene menu = App.MainMenuScene;

            menu.AddScene(new VRScene("garage", App, Resolve<ISessionManager>()) { Name = "Garage" });
            // The button list is rebuilt on a later frame, so one step is needed before reading
            // it; the added scene appears after the configured ones.
            Host.Step();
            Assert.Equal(new[] { "Workshop", "Showroom", "Garage" }, MenuButtons());

            menu.RemoveScene(App.Scenes.Get("workshop"));
            Host.Step();
            Assert.Equal(new[] { "Showroom", "Garage" }, MenuButtons());
        }

        [Fact]
        public void ShowLoadsTheModelsAndHideReleasesThemAndRecordsTheSession()
        {
            Start("apps/one-scene.xml");
            Scene showroom = App.Scenes.Get("showroom");
            UnityModel car = showroom.Views[0].Models[0].UnityModel;
            HistoryStack history = Resolve<HistoryStack>();
            GameObject layer = showroom.Controller.Layer.LayerGameObject;
            int unityLayer = layer.layer;
            // The scene layer's camera renders only that layer's Unity layer: for layer 8 the mask
            // is 1 << 8 = 256.
            Assert.Equal(1 << unityLayer, showroom.Controller.Layer.FirstCamera.cullingMask);
            Assert.Equal(UnityModel.ModelState.Visible, car.State);
            Assert.Same(layer.transform, car.GameObject.transform.parent);
            Assert.Same(showroom.Controller.HideAction, history.Peek());

            bool hidden = false;
            showroom.SceneHiddenEvent += (o, e) => hidden = true;
            // Back executes the HideAction on top of the history, but the hidden event fires only
            // after the fade, not during the call.
            history.Back();
            Assert.False(hidden);
            Host.Step(60);

            Assert.True(hidden);
            Assert.Null(App.ActiveScene);
            Assert.Equal(UnityModel.ModelState.Unloaded, car.State);
            Assert.Null(showroom.Controller.Layer);
            Assert.True(layer == null);
            Assert.Null(history.Peek());
            // Getting the same Unity layer back as the next one acquired shows that hiding
            // returned it to the pool.
            Assert.Equal(new[] { unityLayer }, Resolve<LayerStackManager>().LayerStack.AcquireUnityLayers(1));

            var sessions = (SessionManager)Resolve<ISessionManager>();
            sessions.SaveSession();
            Session saved = sessions.LoadSession(sessions.CurrentSession.Id).Data;
            SessionEntries entries = sessions.LoadSessionEntries(saved).Data;
            // The saved session holds one entry per action, in order, both for the showroom scene.
            Assert.Equal(new[] { "Show", "Hide" }, entries.Entries.Select(e => e.ActionType.ToString()));
            Assert.All(entries.Entries, e => Assert.Equal("showroom", e.Id));
            Assert.Contains(saved.Id, sessions.GetSessionIds());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AModelNotYetLoadedKeepsTheLoadingScreenUnlessTheSceneLoadsAsync(bool loadAsync)
        {
            // Points the one-scene config at a bundle that does not exist and adds a load-async
            // attribute with the theory's value, so the model cannot finish loading.
            File.WriteAllText(Repo("apps/one-scene.xml"), File.ReadAllText(Repo("apps/one-scene.xml"))
                .Replace("models/car.bundle", "models/missing.bundle").Replace("type=\"VR\"", "type=\"VR\" load-async=\"" + loadAsync.ToString().ToLower() + "\""));

            Start("apps/one-scene.xml");

            // Without async loading the loading screen stays up and no scene becomes active; with
            // it the screen is hidden and the scene is active anyway.
            Assert.Equal(!loadAsync, scene.Root.transform.Find("LoadingScreen").gameObject.activeSelf);
            Assert.Equal(loadAsync, App.ActiveScene != null);
        }

        [Fact]
        public void MainMenuLayerHoldsHeaderAndFooterAroundItsFades()
        {
            Start("apps/two-scenes.xml");
            MLHeaderBar header = App.Header;
            var menuHeader = (HeaderController)header.Current;
            var footer = (FooterController)App.Footer.Current;
            Assert.False(menuHeader.TrackerButtonVisible);
            Assert.False(footer.IsVisible);
            Assert.Equal(FooterController.FooterMode.Empty, footer.Mode);
            var viewMenu = (ViewMenuController)App.ViewMenu.Current;
            Assert.True(viewMenu.IsVisible);

            // Back leaves the menu. After 15 frames the header has been swapped while the footer
            // controller is still the menu's; only after 30 more are the footer and view menu
            // cleared and the menu behaviour gone.
            Resolve<HistoryStack>().Back();
            Host.Step(15);
            Assert.NotSame(menuHeader, header.Current);
            Assert.Same(footer, App.Footer.Current);
            Host.Step(30);

            Assert.Null(App.Footer.Current);
            Assert.Null(App.ViewMenu.Current);
            Assert.False(viewMenu.IsVisible);
            Assert.False(Object.FindObjectOfType<MainMenuLayerBehaviour>() != null);
        }

        [Fact]
        public void ReleasingALayerDuringItsFadeOutStopsTheFade()
        {
            Start("apps/two-scenes.xml");
            var manager = Resolve<LayerStackManager>();
            SceneLayer layer = manager.AcquireLayer<SceneLayer>();
            // Acquiring and at once releasing one Unity layer records the number the pool hands
            // out next, for the final comparison.
            int unityLayer = manager.LayerStack.AcquireUnityLayers(1)[0];
            manager.LayerStack.ReleaseUnityLayers(new[] { unityLayer });
            layer.Show(null);
            Host.Step(40);
            bool ended = false;
            layer.FadeOutEndEvent += (o, e) => ended = true;
            // Releasing the layer from its no-return event cuts the fade short: the end event
            // never fires, the recorded Unity layer is handed out again, and the main menu layer
            // is back on top.
            layer.FadeOutNoReturnEvent += (o, e) => manager.Release(layer);

            layer.Hide();
            Host.Step(40);

            Assert.False(ended);
            Assert.Equal(new[] { unityLayer }, manager.LayerStack.AcquireUnityLayers(1));
            Assert.IsType<MainMenuLayer>(manager.LayerStack.Top);
        }

        [Fact]
        public void HistoryPopOnlyRemovesAndBackExecutes()
        {
            var history = new HistoryStack();
            var executed = new List<string>();
            var a = new Action(() => executed.Add("a"));
            var b = new Action(() => executed.Add("b"));
            var c = new Action(() => executed.Add("c"));
            history.Push(a);
            history.Push(b);
            history.Push(c);

            // RemoveHistoryAfter(a) drops b and c above a; called with b, which is no longer on
            // the stack, it leaves the stack unchanged.
            history.RemoveHistoryAfter(a);
            Assert.Same(a, history.Peek());
            history.RemoveHistoryAfter(b);
            Assert.Same(a, history.Peek());
            history.Push(b);
            // Pop removes without executing, while Back executes and removes; the second Back on
            // an empty stack does nothing, so only a runs.
            Assert.Same(b, history.Pop());
            Assert.Empty(executed);
            history.Back();
            history.Back();

            Assert.Equal(new[] { "a" }, executed);
            Assert.Null(history.Peek());
        }

        /// <summary>
        /// Adapts a delegate to IExecutable; inside this class its name hides System.Action, so the
        /// field spells out System.Action.
        /// </summary>
        private class Action : IExecutable
        {
            private readonly System.Action execute;
            public Action(System.Action execute) { this.execute = execute; }
            public void Execute() { execute(); }
        }
    }
}
