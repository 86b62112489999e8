/*
 * The objects of the start scene, with their serialized fields set as the scene sets them: the
 * setup object (LorveVioSetup and LorveVioSetupBehaviour), the login screen, the inactive app scene
 * object, the loading screen, the event system with its gesture input module, the settings canvas
 * (the hidden gesture's controller and its window) and the tracker manager on the sample tracking
 * config, plus the layer prefabs (main menu, scene, web view) and the tracker's AR camera as assets. Start activates the scene root, so the objects wake in
 * hierarchy order as on scene load.
 */
using System;
using System.Reflection;
using Kender.uGUI;
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.MLLayerStack;
using Lorsavo.LorveVio.Core.UI.WebView;
using Lorsavo.LorveVio.Experience.Settings;
using Lorsavo.LorveVio.MLC;
using Lorsavo.LorveVio.MLC.Authorization;
using TouchScript.InputSources;
using UnityEngine;
using UnityEngine.UI;
using VuforiaBehaviour = Vuforia.VuforiaBehaviour;

namespace Lorsavo.LorveVio.Player
{
    public class StartScene
    {
        public GameObject Root { get; private set; }
        public GameObject AppScene { get; private set; }
        public LorveVioSetup Setup { get; private set; }
        public LorveVioSetupBehaviour SetupBehaviour { get; private set; }
        public LoginBehaviour LoginScreen { get; private set; }
        public SettingsWindow SettingsWindow { get; private set; }
        public TrackerManager TrackerManager { get; private set; }

        public DeploymentServiceBehaviour DeploymentService { get; private set; }

        public static StartScene Build(string configResourceId, bool isLoadConfig)
        {
            return Build(configResourceId, isLoadConfig, false, null, null);
        }

        /// <summary>
        /// With the login service on, the setup signs in (auto-login with the given credentials, or
        /// the login screen) and syncs content from the WebDAV folder at contentServerUri.
        /// </summary>
        public static StartScene Build(string configResourceId, bool isLoadConfig, bool useLoginService, Credentials autoLogin, string contentServerUri)
        {
            var scene = new StartScene();
            scene.Root = new GameObject("StartScene");
            scene.Root.SetActive(false);

            GameObject setupObject = Child("LorveVioSetup", scene.Root.transform);
            scene.Setup = setupObject.AddComponent<LorveVioSetup>();
            scene.SetupBehaviour = setupObject.AddComponent<LorveVioSetupBehaviour>();
            scene.DeploymentService = setupObject.AddComponent<DeploymentServiceBehaviour>();
            scene.LoginScreen = BuildUI<LoginBehaviour>("LoginScreen", scene.Root.transform);
            scene.AppScene = Child("LorveVioScene", scene.Root.transform);
            scene.AppScene.SetActive(false);
            GameObject loadingScreen = Child("LoadingScreen", scene.Root.transform);
            loadingScreen.SetActive(false);
            GameObject eventSystem = Child("EventSystem", scene.Root.transform);
            eventSystem.AddComponent<GestureInputModule>();
            eventSystem.AddComponent<SortedGestureFilter>();
            var inputSystem = eventSystem.AddComponent<InputSystemBehaviour>();
            Set(inputSystem, "mouseInput", eventSystem.AddComponent<MouseInput>());
            Set(inputSystem, "mobileInput", eventSystem.AddComponent<MobileInput>());
            GameObject settings = Child("Settings", scene.Root.transform);
            settings.AddComponent<GraphicRaycaster>();
            scene.SettingsWindow = BuildWindow<SettingsWindow>("SettingsWindow", settings.transform);
            Set(settings.AddComponent<SettingsController>(), "settingsWindow", scene.SettingsWindow);
            GameObject trackerManager = Child("TrackerManager", scene.Root.transform);
            // The AR camera is a prefab asset that the tracker instantiates, not an object of the scene.
            var arCamera = new GameObject("ARCamera");
            arCamera.SetActive(false);
            arCamera.AddComponent<VuforiaBehaviour>();
            Child("Camera", arCamera.transform).AddComponent<Camera>();
            Host.MakePrefabAsset(arCamera);
            scene.TrackerManager = trackerManager.AddComponent<TrackerManager>();
            Set(scene.TrackerManager, "arCamera", arCamera);
            Set(scene.TrackerManager, "trackingConfigFile", "tracking/TrackingConfig.xml");
            Set(scene.TrackerManager, "trackingConfigEditor", new TrackerManager.TrackingConfigEditor());

            GameObject contentErrorScreen = Child("ContentErrorScreen", scene.Root.transform);
            contentErrorScreen.SetActive(false);
            Set(scene.DeploymentService, "contentServerUri", contentServerUri);
            Set(scene.DeploymentService, "contentErrorScreen", contentErrorScreen);

            Set(scene.Setup, "useLoginService", useLoginService);
            Set(scene.Setup, "autoLoginEnabled", autoLogin != null);
            Set(scene.Setup, "autoLoginCredentials", autoLogin);
            Set(scene.Setup, "deploymentServiceBehaviour", scene.DeploymentService);
            Set(scene.Setup, "loginScreen", scene.LoginScreen);
            Set(scene.Setup, "loadingScreen", loadingScreen);
            Set(scene.Setup, "layerPrefabs", new[] { MainMenuLayerPrefab(), LayerPrefab<MLLayerBaseBehaviour>("SceneLayer"), WebViewLayerPrefab() });

            Set(scene.SetupBehaviour, "isLoadConfig", isLoadConfig);
            Set(scene.SetupBehaviour, "configResourceId", configResourceId);
            Set(scene.SetupBehaviour, "lorveVioSetup", scene.Setup);
            Set(scene.SetupBehaviour, "lorveVioScene", scene.AppScene);
            return scene;
        }

        public void Start()
        {
            Root.SetActive(true);
        }

        /// <summary>
        /// Types the name and password into the login form and clicks its login button.
        /// </summary>
        public void TypeLogin(string username, string password)
        {
            Get<InputField>(LoginScreen, "username").text = username;
            Get<InputField>(LoginScreen, "password").text = password;
            Get<Button>(LoginScreen, "loginButton").onClick.Invoke();
        }

        public bool IsLoginScreenShown
        {
            get { return Get<GameObject>(LoginScreen, "loginScreen").activeSelf; }
        }

        public static T Get<T>(object target, string fieldName)
        {
            return (T)target.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static MLLayerBaseBehaviour MainMenuLayerPrefab()
        {
            var prefab = LayerPrefab<MainMenuLayerBehaviour>("MainMenuLayer");
            Transform container = Child("Buttons", prefab.transform).transform;
            Button template = Child("SceneButton", prefab.transform).AddComponent<Button>();
            Child("Label", template.transform).AddComponent<Text>();
            template.gameObject.SetActive(false);
            Set(prefab, "buttonTemplate", template);
            Set(prefab, "buttonContainer", container);
            return prefab;
        }

        private static MLLayerBaseBehaviour WebViewLayerPrefab()
        {
            var prefab = LayerPrefab<MLLayerBaseBehaviour>("WebViewLayer");
            Child("WebView", prefab.transform).AddComponent<WebViewBehaviour>();
            return prefab;
        }

        /// <summary>
        /// A layer prefab: an inactive object named after its layer type, with one camera.
        /// </summary>
        private static T LayerPrefab<T>(string layerName) where T : MLLayerBaseBehaviour
        {
            var prefab = new GameObject(layerName);
            prefab.SetActive(false);
            Child("Camera", prefab.transform).AddComponent<Camera>();
            return prefab.AddComponent<T>();
        }

        /// <summary>
        /// A window, inactive until opened, of 600x400 pixels centred on the 1280x720 screen: its panel,
        /// and a title bar of 40 pixels along its top edge.
        /// </summary>
        public static T BuildWindow<T>(string name, Transform parent) where T : WindowBehaviour
        {
            GameObject window = Child(name, parent);
            window.SetActive(false);
            window.AddComponent<Image>();
            var rect = (RectTransform)window.transform;
            rect.anchoredPosition = new Vector2(640f, 360f);
            rect.sizeDelta = new Vector2(600f, 400f);
            GameObject panel = Child("Panel", window.transform);
            var title = (RectTransform)Child("Title", window.transform).transform;
            title.anchoredPosition = new Vector2(0f, 180f);
            title.sizeDelta = new Vector2(600f, 40f);
            title.gameObject.AddComponent<Image>();
            title.gameObject.AddComponent<WindowTitleInteraction>();
            T behaviour = window.AddComponent<T>();
            Set(behaviour, "panel", panel);
            return behaviour;
        }

        /// <summary>
        /// A UI behaviour whose serialized object and component fields each get a child of their own.
        /// </summary>
        private static T BuildUI<T>(string name, Transform parent) where T : Component
        {
            T behaviour = Child(name, parent).AddComponent<T>();
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (!field.IsDefined(typeof(SerializeField), false))
                {
                    continue;
                }
                if (field.FieldType == typeof(AnimationCurve))
                {
                    field.SetValue(behaviour, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
                    continue;
                }
                GameObject child = Child(field.Name, behaviour.transform);
                // The restart form is saved inactive; the login screen shows it after a login.
                child.SetActive(field.Name != "appRestartForm");
                if (field.FieldType == typeof(GameObject) && field.Name != "connectionFormOverlay")
                {
                    field.SetValue(behaviour, child);
                }
                else if (field.Name == "connectionFormOverlay")
                {
                    // The overlay's third child is its login text.
                    field.SetValue(behaviour, child);
                    Child("Panel", child.transform);
                    Child("Spinner", child.transform);
                    Child("LoginText", child.transform);
                }
                else
                {
                    field.SetValue(behaviour, child.AddComponent(field.FieldType));
                    if (field.FieldType == typeof(Lorsavo.LorveVio.Experience.Localization.TextLocalization))
                    {
                        child.AddComponent<Text>();
                    }
                }
            }
            ComboBox channels = behaviour.GetComponentInChildren<ComboBox>(true);
            if (channels != null)
            {
                channels.AddItems(new ComboBoxItem("Internal"), new ComboBoxItem("Release"), new ComboBoxItem("Test"));
                channels.SelectedIndex = 1;
            }
            return behaviour;
        }

        private static GameObject Child(string name, Transform parent)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child;
        }

        private static void Set(object target, string fieldName, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }
    }
}
