using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.Project;
using Lorsavo.LorveVio.Experience.Scene;
using Lorsavo.LorveVio.Experience.StateManagement;
using UnityEngine;

namespace Lorsavo.LorveVio.Tests.StateManagement
{
    /// <summary>
    /// The services the start registers for modules (MatchMaker, Unity provider, project setup, scene
    /// manager over a scene graph), a station named by the build's "productname" resource, frames of
    /// 0.1 s, and the log.
    /// </summary>
    public abstract class ModuleTest : EngineTest
    {
        protected readonly List<string> log = new List<string>();
        protected readonly MatchMaker matchMaker = new MatchMaker();
        protected readonly SceneAsset sceneGraph = ScriptableObject.CreateInstance<SceneAsset>();
        protected readonly IUnityProvider unityProvider;

        protected ModuleTest()
        {
            Host.FrameStep = 0.1f;
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources"));
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources/productname.txt"), "Station One");
            unityProvider = UnityProvider.Create(new GameObject("provider").AddComponent<MonoBehaviour>());
            IoCContainer.Initialize(c =>
            {
                c.Register(matchMaker);
                c.Register<IUnityProvider>(unityProvider);
                c.Register<IProjectSetup>(new ProjectSetup(Application.persistentDataPath));
                c.Register<ISceneManager>(new Experience.Scene.SceneManager(unityProvider, sceneGraph));
            });
            Application.logMessageReceived += Collect;
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= Collect;
            base.Dispose();
        }

        protected static StateRef S(int id)
        {
            return new StateRef { stateID = id };
        }

        // A component added to a new inactive object, its serialized fields set, then woken as on scene load.
        protected static T Add<T>(string name, params object[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            Host.SetSerializedFields(component, fields);
            go.SetActive(true);
            return component;
        }

        protected int startState;

        // States Home(0), Detail(1), Overview(2), End(3) of the station, starting at startState, with the given
        // legal transitions (pairs of state ids), only legal ones allowed, queuing on.
        protected GlobalStateManager StateManager(params int[] transitions)
        {
            var item = new GlobalStateManagerSettingsItem
            {
                Name = "Station One",
                onlyAllowLegalTransitions = true,
                allowQueuing = true,
                startState = S(startState),
                StateNames = new[] { "Home", "Detail", "Overview", "End" },
                legalTransitions = Enumerable.Range(0, transitions.Length / 2)
                    .Select(i => new GlobalStateManager.LegalTransition { stateFrom = S(transitions[2 * i]), stateTo = S(transitions[2 * i + 1]) })
                    .ToArray()
            };
            var settings = ScriptableObject.CreateInstance<GlobalStateManagerSettings>();
            settings.settings = new[] { item };
            return Add<GlobalStateManager>("states", "settings", settings);
        }

        protected int Count(string text)
        {
            return log.Count(line => line.Contains(text));
        }

        void Collect(string condition, string stackTrace, LogType type)
        {
            log.Add(condition);
        }
    }
}
