/*
 * The composition root of the app. Initialize creates the services and registers them in the
 * container, loads the project settings and then, once the scene's objects have woken (the login
 * screen among them), raises InitializedEvent. LoadLorveVioApp reads an app config through the
 * XML include loader, builds the app model with its controllers, starts a session and raises
 * LorveVioAppLoadedEvent. The options are set on the object as the scene sets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Localization;
using Lorsavo.LorveVio.Core.MLLayerStack;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Serialization;
using Lorsavo.LorveVio.Core.SystemUtils;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.Project;
using Lorsavo.LorveVio.Experience.Scene;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Experience.Settings;
using Lorsavo.LorveVio.MLC.Authorization;
using Lorsavo.LorveVio.MLC.Parameters;
using Lorsavo.LorveVio.MLC.Session;
using Lorsavo.LorveVio.MLC.Session.Json;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Registered in the container as ILorveVioSetup, so injected behaviours such as the deployment
    /// service read ProjectSettings and the options through this object.
    /// </summary>
    public class LorveVioSetup : MonoBehaviourWithLogger, ILorveVioSetup
    {
        [SerializeField]
        private bool useLoginService;

        [SerializeField]
        private bool autoLoginEnabled;

        [SerializeField]
        private Credentials autoLoginCredentials;

        /// <summary>
        /// Read by SetupDeviceOrientations: when true, both portrait rotations are turned off and
        /// only the two landscape ones stay allowed.
        /// </summary>
        [SerializeField]
        private bool landscapeOnlyOrientation;

        [SerializeField]
        private LoginBehaviour loginScreen;

        [SerializeField]
        private DeploymentServiceBehaviour deploymentServiceBehaviour;

        /// <summary>
        /// A behaviour that implements ITargetLostBehaviour.
        /// </summary>
        [SerializeField]
        private MonoBehaviour targetLostBehaviour;

        /// <summary>
        /// Layer prefabs, each named after the layer type it serves (MainMenuLayer, SceneLayer).
        /// </summary>
        [SerializeField]
        private MLLayerBaseBehaviour[] layerPrefabs;

        /// <summary>
        /// Handed to every LorveVioApp that LoadLorveVioApp builds, which only toggles it; it may
        /// be left unset because the app checks it for null.
        /// </summary>
        [SerializeField]
        private GameObject loadingScreen;

        /// <summary>
        /// The scene graph the scene manager loads scenes by.
        /// </summary>
        [SerializeField]
        private SceneAsset sceneGraph;

        /// <summary>
        /// These fields stay null until Initialize has run, and LoadLorveVioApp uses them, so it
        /// must be called after Initialize.
        /// </summary>
        private IRepository repository;
        private ISessionManager sessionManager;
        private SceneManager sceneManager;
        private IModelManager modelManager;
        private IModelFactory modelFactory;
        private IControllerFactory controllerFactory;

        /// <summary>
        /// Raised once per Initialize, after ProjectSettings is set and IsInitialized is true; a
        /// handler added later misses it and should check IsInitialized.
        /// </summary>
        public event EventHandler InitializedEvent;

        /// <summary>
        /// Raised only when a config was read and built; a rejected load logs an error and raises
        /// nothing.
        /// </summary>
        public event EventHandler LorveVioAppLoadedEvent;

        public bool UseLoginService { get { return useLoginService; } }

        public bool AutoLoginEnabled { get { return autoLoginEnabled; } }

        public Credentials AutoLoginCredentials { get { return autoLoginCredentials; } }

        public bool IsInitialized { get; private set; }

        public bool LandscapeOnlyOrientation { get { return landscapeOnlyOrientation; } }

        public LorveVioApp LorveVioApp { get; private set; }

        /// <summary>
        /// The as cast yields null both when nothing is assigned and when the assigned behaviour
        /// does not implement the interface.
        /// </summary>
        public ITargetLostBehaviour TargetLostBehaviour { get { return targetLostBehaviour as ITargetLostBehaviour; } }

        public LoginBehaviour LoginScreen { get { return loginScreen; } }

        public DeploymentServiceBehaviour DeploymentServiceBehaviour { get { return deploymentServiceBehaviour; } }

        /// <summary>
        /// Null until InitializeAsync has loaded it; the deployment service writes a new
        /// ContentVersion into this same object after an update.
        /// </summary>
        public ProjectSettings ProjectSettings { get; private set; }

        /// <summary>
        /// Runs synchronously up to the container setup and then returns; the project settings load
        /// later in the coroutine, so IsInitialized is still false when this returns.
        /// </summary>
        public void Initialize()
        {
            SetupDeviceOrientations();

            IUnityProvider unityProvider = UnityProvider.Create(this);

            // The local repository sits under the persistent data path; its root path is also
            // handed to ProjectSetup below.
            var localRepository = FileRepository.Create(unityProvider, new LocalUrlBuilder(LocalUrlBuilder.RootReference.PersistentDataPath));
            FileRepository.RegisterLocalWWWLoaders(localRepository);
            // The bundled repository reads the content folder shipped in the streaming assets.
            var bundledRepository = FileRepository.Create(unityProvider,
                new LocalUrlBuilder(LocalUrlBuilder.RootReference.StreamingAssetPath, RepositoryUtils.BundledRepoFolder));
            FileRepository.RegisterLocalWWWLoaders(bundledRepository);
            var metaRepository = new MetaRepository();
            metaRepository.Register(localRepository);
            metaRepository.Register(bundledRepository);
            var resourceIdFilter = new ResourceIdFilter();
            resourceIdFilter.AddFilterFunc(ExtensionReplacer.GetFor(ExtensionReplacer.DefaultVideoFrom, ExtensionReplacer.DefaultVideoTo), ResourceType.Video);
            // The filter is set on the meta repository itself, so both the language selector built
            // on it and the "non-localized" registration apply it to video ids.
            metaRepository.SetResourceIdFilter(resourceIdFilter);
            // The default repository looks for a variant in the folder of the user's language first.
            repository = new ResourceSelector(metaRepository,
                ResourceType.Text | ResourceType.Texture | ResourceType.Sprite | ResourceType.Video | ResourceType.AssetBundle,
                new List<Func<string, string>> { id => PathUtils.CombinePathForward(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, id), id => id });

            // This SceneManager is the one given to each LorveVioApp and to the controller
            // factory; the Experience SceneManager registered as ISceneManager below is a separate
            // object.
            sceneManager = new SceneManager();
            // The same layer stack manager and history stack go to the controller factory and into
            // the container, so both see one stack.
            var layerStackManager = new LayerStackManager(new MLLayerStack(unityProvider), layerPrefabs);
            var historyStack = new HistoryStack();
            sessionManager = new SessionManager(repository, new JsonSessionSerialization());
            modelManager = new ModelManager(repository);
            // The model factory gets the session manager so the AR and VR scenes it creates share
            // it.
            modelFactory = new ModelFactory(sessionManager);
            controllerFactory = new ControllerFactory(this, sceneManager, layerStackManager, historyStack);
            var authService = new AuthenticationService(unityProvider, this);
            // Reader and writer share one configuration, so both use the same snapshots file
            // through the language-selecting repository.
            var snapshotsConfiguration = new SnapshotsConfiguration { ConfigurationFile = "snapshots/snapshots.xml" };
            var matchMaker = new MatchMaker();

            // Behaviours that call BuildUp, as the deployment service does in Awake, get these
            // instances injected.
            IoCContainer.Initialize(container =>
            {
                container.Register<ILorveVioSetup>(this);
                container.Register<IUnityProvider>(unityProvider);
                container.Register<IRepository>(repository);
                // The named registration gives access to the meta repository without the language
                // folder lookup, beside the default IRepository.
                container.Register<IRepository>(metaRepository, "non-localized");
                container.Register(new ConfigProvider(repository));
                // Settings read settings.xml through the meta repository, so for a German UI it is
                // not tried as de/settings.xml first, unlike resources of the listed types read
                // through the default repository.
                container.Register(new Lorsavo.LorveVio.Core.Settings.Settings(metaRepository, "settings.xml"));
                container.Register(matchMaker);
                container.Register(sceneManager);
                container.Register(layerStackManager);
                container.Register(new ParameterManager());
                container.Register(historyStack);
                container.Register<ISessionManager>(sessionManager);
                container.Register(authService);
                container.Register(new UserFileService(unityProvider, this, authService));
                container.Register<ISceneManager>(new Experience.Scene.SceneManager(unityProvider, sceneGraph));
                // ProjectSetup is given the local repository's root path.
                container.Register<IProjectSetup>(new ProjectSetup(localRepository.RootPath));
                container.Register(new NativeInputController(unityProvider));
                container.Register<IVideoPlayerFactory>(new VideoPlayerFactory(unityProvider));
                container.Register<ILocalizationManager>(new LocalizationManager(repository));
                container.Register<ITracker>(new MetaTracker(unityProvider));
                container.Register(new SnapshotReader(snapshotsConfiguration, repository));
                container.Register(new SnapshotWriter(snapshotsConfiguration, repository));
                container.Register<IDeviceInfo>(new DeviceInfo(unityProvider));
                // The tracker manager is a component of the scene: the settings windows get it once it
                // has woken and registered in the match maker.
                matchMaker.SubscribeToObjectAddedEvent<TrackerManager>((sender, args) => container.Register((TrackerManager)args.Object));
            });

            // The coroutine runs on this behaviour, so disabling or destroying it before the
            // settings load stops initialization.
            StartCoroutine(InitializeAsync());
        }

        private IEnumerator InitializeAsync()
        {
            // WaitFor yields until the load has finished; only then is Data read.
            var projectSettings = ProjectSettings.Load(repository);
            yield return projectSettings.WaitFor(this);
            ProjectSettings = projectSettings.Data;

            // Unity wakes every object of the scene before the next frame, so the login screen's
            // Awake has run by then.
            yield return null;

            // The flag is set before the event is raised, so a handler that checks IsInitialized
            // sees true.
            IsInitialized = true;
            Log.InfoFormat("Initialized (customer {0}, experience {1})", ProjectSettings.CustomerId, ProjectSettings.ExperienceId);
            Raise(InitializedEvent);
        }

        /// <summary>
        /// Returns before the config is read; the result arrives only through LorveVioApp and
        /// LorveVioAppLoadedEvent. Each successful call builds a new app and replaces the previous
        /// one.
        /// </summary>
        public void LoadLorveVioApp(string configResourceId)
        {
            Log.Info("Load app config: " + configResourceId);
            new XmlIncludeLoader(repository).LoadXMLAsString(configResourceId)
                .Then(xml =>
                {
                    LorveVioApp lorveVioApp;
                    try
                    {
                        // The loader fills a new, empty app with its scenes, using the factories
                        // and the model manager created in Initialize.
                        lorveVioApp = new XmlDataFormatLoader(xml, new LorveVioApp(sceneManager, loadingScreen), modelFactory, controllerFactory, modelManager)
                            .LoadLorveVioApp();
                    }
                    catch (Exception e) when (e is XmlException || e is FormatException || e is ArgumentException)
                    {
                        // A config that is missing or does not read rejects, and is logged below.
                        throw new PromiseRejectException(e);
                    }
                    // The session starts before the app is published and the event raised, so
                    // handlers find a started session.
                    sessionManager.StartSession(lorveVioApp);
                    LorveVioApp = lorveVioApp;
                    Log.InfoFormat("App loaded: {0} scenes", lorveVioApp.Scenes.Count);
                    Raise(LorveVioAppLoadedEvent);
                    return lorveVioApp;
                })
                .Catch(e => Log.Error("Can not load the app config " + configResourceId, e));
        }

        /// <summary>
        /// Landscape is always allowed; portrait and upside-down follow the flag. AutoRotation
        /// makes Unity honour these autorotate flags.
        /// </summary>
        public void SetupDeviceOrientations()
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = !landscapeOnlyOrientation;
            Screen.autorotateToPortraitUpsideDown = !landscapeOnlyOrientation;
            Screen.orientation = ScreenOrientation.AutoRotation;
        }

        /// <summary>
        /// A handler is null when nobody subscribed; passing the event in as a value raises the
        /// subscribers present at the call.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
