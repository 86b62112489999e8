/*
 * Tests scene loading through the ISceneManager taken from the IoC container. Scene registers a
 * host scene whose build is logged and which adds a root SceneBehaviour, then rewrites the whole
 * sceneNodes list of the scene graph. Loading a scene first loads the scenes it references.
 * Switching scenes unloads what the new scene no longer needs, but keeps persistent scenes. The
 * tests also cover the graph sorter, the SceneFader's fade-out, load and fade-in sequence, and the
 * TestLoadLevel debug button.
 */
using System.Collections.Generic;
using System.Reflection;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.Scene;
using Lorsavo.LorveVio.Tests.StateManagement;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Scenes
{
    public class SceneLoadingTests : ModuleTest
    {
        /// <summary>
        /// Names of scenes in the order their builders ran, so each build shows up once.
        /// </summary>
        readonly List<string> built = new List<string>();
        readonly ISceneManager scenes;

        public SceneLoadingTests()
        {
            scenes = IoCContainer.Instance.Resolve<ISceneManager>();
        }

        // Scenes the host can load: each builds a root object whose SceneBehaviour registers it.
        void Scene(string name, bool persistent, params string[] referenced)
        {
            // The builder runs when the host loads the scene; its root is named "<scene> root" and
            // carries the isPersistent flag.
            Host.RegisterScene(name, () =>
            {
                built.Add(name);
                Add<SceneBehaviour>(name + " root", "isPersistent", persistent);
            });
            nodes.Add(Node(name, referenced));
            // The node list is reassigned as a whole after each addition, so the graph sees every
            // scene added so far.
            Host.SetSerializedFields(sceneGraph, "sceneNodes", nodes);
        }

        readonly List<SceneNode> nodes = new List<SceneNode>();

        static SceneNode Node(string name, params string[] referenced)
        {
            var node = new SceneNode();
            // sceneName and referencedScenes are private fields, so the nodes are filled by
            // reflection.
            typeof(SceneNode).GetField("sceneName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(node, name);
            typeof(SceneNode).GetField("referencedScenes", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(node, new List<string>(referenced));
            return node;
        }

        [Fact]
        public void LoadsAScenesDependenciesFirstAndUnloadsWhatTheNextSceneDoesNotNeed()
        {
            Scene("Base", false);
            Scene("Lights", false, "Base");
            Scene("Hud", true);
            Scene("Showroom", false, "Base", "Lights", "Hud");
            Scene("Workshop", false, "Base");
            var events = new List<string>();
            scenes.SceneLoadedEvent += (s, e) => events.Add("loaded " + e.Name);
            scenes.SceneUnloadedEvent += (s, e) => events.Add("unloaded " + e.Name);

            // Base is built before Lights because Lights references it, and Showroom comes last,
            // after everything it depends on.
            Assert.True(scenes.LoadScene("Showroom"));
            Host.Step(3);
            Assert.True(scenes.IsLoadingFinished);
            Assert.Equal(1f, scenes.LoadingProgress);
            Assert.Equal(new[] { "Base", "Lights", "Hud", "Showroom" }, built);

            // Workshop needs only Base. Base is not rebuilt, and Hud stays loaded because it is
            // persistent. Lights and Showroom are unloaded, after Workshop has loaded.
            Assert.True(scenes.LoadScene("Workshop"));
            Host.Step(3);

            Assert.Equal(new[] { "Base", "Lights", "Hud", "Showroom", "Workshop" }, built);
            Assert.Equal(new[] { "loaded Base", "loaded Lights", "loaded Hud", "loaded Showroom", "loaded Workshop", "unloaded Lights", "unloaded Showroom" }, events);
            Assert.True(scenes.IsSceneLoaded("Base") && scenes.IsSceneLoaded("Hud"));
            Assert.False(scenes.IsSceneLoaded("Lights"));
            Assert.Null(GameObject.Find("Showroom root"));
            // An unregistered scene makes LoadScene return false and log the missing name once.
            Assert.False(scenes.LoadScene("Garage"));
            Assert.Equal(1, Count("Could not find scene 'Garage'"));
        }

        [Fact]
        public void SortingReportsCyclesAndMissingChildren()
        {
            nodes.Add(Node("A", "B", "Missing"));
            nodes.Add(Node("B", "C"));
            nodes.Add(Node("C", "A"));
            Host.SetSerializedFields(sceneGraph, "sceneNodes", nodes);

            // Going A → B → C and back to A, the sort stops at the cycle and still returns the
            // dependencies first. The cycle and the missing child are each logged once.
            Assert.Equal(new[] { "C", "B", "A" }, new SceneSorter(sceneGraph).GetSortedScenes("A"));
            Assert.Equal(1, Count("Detected a cycle in the scene-graph for the scene: A"));
            Assert.Equal(1, Count("Could not find child scene 'Missing'"));
        }

        [Fact]
        public void SceneFaderFadesOutLoadsAndFadesIn()
        {
            Scene("Showroom", false);
            var canvas = Add<CanvasGroup>("fade canvas");
            var fader = Add<SceneFader>("fader", "canvasGroup", canvas, "fadeInDuration", 0.3f, "fadeOutDuration", 0.3f);
            var trace = new List<string>();
            fader.FadeStartedEvent += (s, e) => trace.Add("started");
            fader.FadeEndedEvent += (s, e) => trace.Add("ended");
            Assert.False(canvas.gameObject.activeSelf);

            // The second call comes while the first fade is running, so it is discarded with a log
            // instead of starting a second fade.
            fader.FadeToScene("Showroom");
            fader.FadeToScene("Showroom");
            for (int i = 0; i < 12; i++)
            {
                trace.Add(canvas.alpha.ToString("0.0") + (scenes.IsSceneLoaded("Showroom") ? " loaded" : ""));
                Host.Step();
            }

            // The alpha rises to 1, the scene is loaded while fully covered, and the alpha falls
            // back. The end event comes before the final 0.0 sample.
            Assert.Equal(new[] { "started", "0.0", "0.3", "0.7", "1.0 loaded", "0.7 loaded", "0.3 loaded", "ended", "0.0 loaded" }, trace.GetRange(0, 9));
            Assert.Equal(1, Count("Discard scene switch because the scene is fading-in: Showroom"));
            // The fade canvas is active only during a fade.
            Assert.False(canvas.gameObject.activeSelf);
        }

        [Fact]
        public void TestLoadLevelShowsItsButtonOnceAFaderIsFoundAndFadesToTheLevel()
        {
            Scene("Showroom", false);
            Host.SetScreenSize(1920, 1080);
            Add<TestLoadLevel>("debug", "levelName", "Showroom");
            var click = new Event { type = EventType.MouseUp, mousePosition = new Vector2(100f, 1000f) };
            // SendGUIEvent returns the labels drawn; before a SceneFader exists, only the warning
            // is drawn.
            Assert.Equal(new[] { "scenefader missing!" }, Host.SendGUIEvent(click));

            Add<SceneFader>("fader", "canvasGroup", Add<CanvasGroup>("fade canvas"));
            // Once a fader exists, the button shows the level name; the click at (100, 1000) on
            // the 1920 × 1080 screen hits it.
            Assert.Equal(new[] { "load level\nShowroom" }, Host.SendGUIEvent(new Event { type = EventType.Repaint }));
            Host.SendGUIEvent(click);
            // Fifteen frames cover the fade-out, the load and the fade-in.
            Host.Step(15);

            Assert.True(scenes.IsSceneLoaded("Showroom"));
        }
    }
}
