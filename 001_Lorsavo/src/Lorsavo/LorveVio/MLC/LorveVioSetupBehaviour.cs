/*
 * Runs app startup as a chain of event handlers. Awake starts the setup's initialization, and when
 * setup reports ready the services are injected and one sign-in path is chosen. A successful
 * sign-in leads to a content sync, then a user-file sync, then loading the app config; when the
 * app is loaded, the scene is activated and the main menu is shown. Each handler detaches itself
 * when it fires, so each step runs once per request. For the whole lifetime of the object, Unity
 * log messages are forwarded to the class logger.
 */
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.MLC.Authorization;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class LorveVioSetupBehaviour : MonoBehaviourWithLogger
    {
        [SerializeField]
        private bool isLoadConfig;

        [SerializeField]
        private string configResourceId;

        [SerializeField]
        private LorveVioSetup lorveVioSetup;

        [SerializeField]
        private GameObject lorveVioScene;

        [Inject]
        protected AuthenticationService authService;

        [Inject]
        protected UserFileService userFileService;

        [Inject]
        protected IUnityProvider unityProvider;

        [Inject]
        protected Core.Repository.IRepository repository;

        /// <summary>
        /// Runs in the editor only. It warns when the scene object is left active, because
        /// HandleLorveVioAppLoadedEvent activates it only after the app config has loaded.
        /// </summary>
        private void OnValidate()
        {
            if (lorveVioScene != null && lorveVioScene.activeInHierarchy)
            {
                Debug.LogWarningFormat("The game-object '{0}' is active. Disable the game-object '{0}'.", lorveVioScene.name);
            }
        }

        private void SetupUnity()
        {
            Application.targetFrameRate = 60;
        }

        private void Awake()
        {
            // Subscribed before anything else, so log output produced during initialization is
            // already forwarded; OnDestroy removes it.
            Application.logMessageReceived += HandleLogMessageReceived;

            SetupUnity();

            // Both handlers are attached before Initialize is called, so an initialization that
            // finishes during the call still reaches them.
            lorveVioSetup.InitializedEvent += HandleInitializedEvent;
            lorveVioSetup.LorveVioAppLoadedEvent += HandleLorveVioAppLoadedEvent;

            lorveVioSetup.Initialize();
        }

        private void OnDestroy()
        {
            lorveVioSetup.InitializedEvent -= HandleInitializedEvent;
            lorveVioSetup.LorveVioAppLoadedEvent -= HandleLorveVioAppLoadedEvent;
            
            Application.logMessageReceived -= HandleLogMessageReceived;
        }

        private void AuthenticateUser()
        {
            // Shows the overlay while the request runs; HandleAuthRequestFinished hides it
            // whatever the outcome.
            ShowConnectionForm();

            // Removing before adding leaves exactly one subscription if authentication is started
            // again, so one response never runs the handler twice.
            authService.AuthRequestFinishedEvent -= HandleAuthRequestFinished;
            authService.AuthRequestFinishedEvent += HandleAuthRequestFinished;

            // Used when a login is already stored: the saved token is renewed instead of sending
            // credentials.
            authService.RenewToken();
        }

        private void AuthenticateUser(Credentials credentials)
        {
            ShowConnectionForm();

            authService.AuthRequestFinishedEvent -= HandleAuthRequestFinished;
            authService.AuthRequestFinishedEvent += HandleAuthRequestFinished;

            authService.Authorize(credentials);
        }

        private void ShowLoginScreen()
        {
            lorveVioSetup.LoginScreen.LoginSuccessfulEvent -= HandleLoginSuccessful;
            lorveVioSetup.LoginScreen.LoginSuccessfulEvent += HandleLoginSuccessful;
            lorveVioSetup.LoginScreen.Show();
        }

        private void SynchronizeContent()
        {
            // HandleContentSynchronized detaches itself and then starts the user-file sync.
            lorveVioSetup.DeploymentServiceBehaviour.ContentSynchronizedEvent += HandleContentSynchronized;
            lorveVioSetup.DeploymentServiceBehaviour.CheckForUpdate();
        }

        private void ShowConnectionForm()
        {
            // When a content update is pending, no connection overlay is shown.
            if (!lorveVioSetup.DeploymentServiceBehaviour.IsContentUpdateNecessary)
            {
                lorveVioSetup.LoginScreen.ShowConnectionOverlayForm();
            }
        }

        private void TryLoadLorveVioApp()
        {
            // When isLoadConfig is false the chain ends here, and the scene is never activated.
            if (isLoadConfig)
            {
                // With the login service on, content that still needs an update at this point
                // shows the error screen in place of loading the app.
                if (lorveVioSetup.UseLoginService && lorveVioSetup.DeploymentServiceBehaviour.IsContentUpdateNecessary)
                {
                    lorveVioSetup.DeploymentServiceBehaviour.ShowContentErrorScreen();
                }
                else
                {
                    lorveVioSetup.LoadLorveVioApp(configResourceId);
                }
            }
        }

        #region Event Handlers

        private void HandleInitializedEvent(object sender, System.EventArgs e)
        {
            // Fills the [Inject] fields on this existing instance. Every service used below
            // depends on it, so it must run before the sign-in branch.
            Core.IoC.IoCContainer.Instance.BuildUp(this);

            // Stored login renews the token; otherwise auto-login sends the configured
            // credentials; otherwise the login screen is shown. Without the login service, both
            // syncs are skipped and the config loads at once.
            if (lorveVioSetup.UseLoginService)
            {
                if (authService.IsLoggedIn())
                {
                    AuthenticateUser();
                }
                else
                {
                    if (lorveVioSetup.AutoLoginEnabled)
                    {
                        AuthenticateUser(lorveVioSetup.AutoLoginCredentials);
                    }
                    else
                    {
                        ShowLoginScreen();
                    }
                }
            }
            else
            {
                TryLoadLorveVioApp();
            }
        }

        private void HandleAuthRequestFinished(object sender, AuthRequestEventArgs e)
        {
            authService.AuthRequestFinishedEvent -= HandleAuthRequestFinished;
            lorveVioSetup.LoginScreen.HideConnectionOverlayForm();

            // Any status other than success or bad credentials falls through to
            // TryLoadLorveVioApp, so the app can still start from content already present, unless
            // an update is pending.
            switch (e.Status)
            {
                case AuthRequestStatus.LoginSuccessful:
                    SynchronizeContent();
                    break;
                case AuthRequestStatus.InvalidUserOrPassword:
                    // Logs out before asking for new credentials; a later successful login
                    // re-enters the chain through HandleLoginSuccessful.
                    authService.Logout();
                    ShowLoginScreen();
                    break;
                default:
                    TryLoadLorveVioApp();
                    break;
            }
        }

        private void HandleLoginSuccessful(object sender, System.EventArgs e)
        {
            // The login screen handled authentication itself, so this goes straight to the content
            // sync.
            lorveVioSetup.LoginScreen.LoginSuccessfulEvent -= HandleLoginSuccessful;

            SynchronizeContent();
        }

        private void HandleContentSynchronized(object sender, System.EventArgs e)
        {
            lorveVioSetup.DeploymentServiceBehaviour.ContentSynchronizedEvent -= HandleContentSynchronized;

            Debug.LogWarning("sync ok");

            userFileService.SyncCompletedEvent -= HandleUserFileServiceSyncCompletedEvent;
            userFileService.SyncCompletedEvent += HandleUserFileServiceSyncCompletedEvent;

            // The repository root is passed to the user-file download together with the token,
            // experience id and user name.
            var rootPath = repository.RootPath;

            Debug.LogWarning("User files root:" + rootPath);

            userFileService.StartGetUserFiles(
             authService.Token, lorveVioSetup.ProjectSettings.ExperienceId, rootPath, authService.Username);
        }


        private void HandleUserFileServiceSyncCompletedEvent(object sender, System.EventArgs e)
        {
            userFileService.SyncCompletedEvent -= HandleUserFileServiceSyncCompletedEvent;

            Debug.LogWarning("user file sync ok");

            TryLoadLorveVioApp();
        }

        private void HandleLorveVioAppLoadedEvent(object sender, System.EventArgs e)
        {
            // Activated only here, after loading, which is why OnValidate warns when it starts out
            // active.
            if (!lorveVioScene.activeSelf)
            {
                lorveVioScene.SetActive(true);
            }

            lorveVioSetup.LorveVioApp.MainMenuScene.Show();
        }

        private void HandleLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            // Only errors and exceptions carry the stack trace. Asserts are logged as errors
            // without it, and any other type is dropped.
            switch (type)
            {
                case LogType.Assert:
                    Log.Error(condition);
                    break;
                case LogType.Error:
                case LogType.Exception:
                    Log.ErrorFormat("{0}\n{1}", condition, stackTrace);
                    break;
                case LogType.Log:
                    Log.Debug(condition);
                    break;
                case LogType.Warning:
                    Log.Warn(condition);
                    break;
            }
        }

        #endregion
    }
}
