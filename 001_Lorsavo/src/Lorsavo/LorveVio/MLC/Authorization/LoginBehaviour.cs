/*
 * Drives the login screen. Awake injects services, wires every button, sets up the
 * connection-overlay fader and applies the auto-login setting, then hides the screen. Show chooses
 * the login form or the switch-user form from the current login state and filters the update
 * channel list. A login click checks the input, shows the overlay and calls Authorize. The result
 * handler runs once per click: it hides the overlay, then shows an error, raises
 * LoginSuccessfulEvent and hides, or opens the restart form. The restart form's Later button and
 * the overlay's Offline button both end by raising LoginSuccessfulEvent and hiding the screen.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.ObjectFader;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Experience.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Lorsavo.LorveVio.MLC.Authorization
{
    public class LoginBehaviour : MonoBehaviourWithLogger
    {
        [UnityEngine.SerializeField]
        private GameObject loginScreen;

        [UnityEngine.SerializeField]
        private GameObject loginForm;

        [UnityEngine.SerializeField]
        private GameObject switchUserForm;

        [UnityEngine.SerializeField]
        private GameObject appRestartForm;

        [UnityEngine.SerializeField]
        private GameObject connectionFormOverlay;

        [UnityEngine.SerializeField]
        private Button loginButton;

        [UnityEngine.SerializeField]
        private Button switchUserButton;

        [UnityEngine.SerializeField]
        private Button cancelButtonInLoginForm;

        [UnityEngine.SerializeField]
        private Button cancelButtonInSwitchUserForm;

        [UnityEngine.SerializeField]
        private Button exitButtonInRestartForm;

        [UnityEngine.SerializeField]
        private Button laterButtonInRestartForm;

        [UnityEngine.SerializeField]
        private Button offlineButtonInConnectionOverlayForm;

        [UnityEngine.SerializeField]
        private InputField username;

        [UnityEngine.SerializeField]
        private InputField password;

        [UnityEngine.SerializeField]
        private GameObject currentUser;

        [UnityEngine.SerializeField]
        private Text usernameInLoginForm;

        [UnityEngine.SerializeField]
        private Text usernameInSwitchUserForm;

        [UnityEngine.SerializeField]
        private TextLocalization errorMessage;

        /// <summary>
        /// Its item captions are compared with the channel names below, and after a successful
        /// login the selected caption is passed to SetReleaseChannel.
        /// </summary>
        [UnityEngine.SerializeField]
        private Kender.uGUI.ComboBox updateChannel;

        [UnityEngine.SerializeField]
        private Toggle autologinUserToggle;

        /// <summary>
        /// Left visible only when auto-login is enabled in the setup; otherwise Awake hides it, so
        /// the toggle cannot be reached.
        /// </summary>
        [UnityEngine.SerializeField]
        private GameObject autoLoginGroup;

        /// <summary>
        /// Holds the manual credential inputs; it is hidden while the auto-login toggle is on.
        /// </summary>
        [UnityEngine.SerializeField]
        private GameObject loginGroup;

        [UnityEngine.SerializeField]
        private GameObject background;

        [UnityEngine.SerializeField]
        private GameObject loginInput;

        [UnityEngine.SerializeField]
        private AnimationCurve connectionAnimationCurve;

        [InjectAttribute]
        protected AuthenticationService authService;

        [InjectAttribute]
        protected ILorveVioSetup lorveVioSetup;

        [InjectAttribute]
        protected IUnityProvider unityProvider;

        public event EventHandler LoginSuccessfulEvent;

        private bool isSwitchUser = false;

        /// <summary>
        /// Created in Awake; besides fading the overlay, its fade events move the overlay's bottom
        /// edge.
        /// </summary>
        private Fader connectionFader;

        /// <summary>
        /// Captions matched against the combo box items: Internal requires root, and Test requires
        /// the test-release right.
        /// </summary>
        private static string InternalChannel = "Internal";
        private static string TestChannel = "Test";
        private static string ReleaseChannel = "Release";



        public void Show()
        {
            // Resets the error text, then sets up the forms from IsLoggedIn. A logged-in user sees
            // the switch-user form with a cancel button and their name filled in; otherwise only
            // the login form shows, without cancel.
            loginScreen.SetActive(true);

            loginInput.SetActive(true);
            background.SetActive(true);

            errorMessage.SetTextId("Empty");
            var isLoggedIn = authService.IsLoggedIn();

            cancelButtonInLoginForm.gameObject.SetActive(isLoggedIn);

            currentUser.SetActive(isLoggedIn);
            loginForm.SetActive(!isLoggedIn);
            switchUserForm.SetActive(isLoggedIn);

            if (isLoggedIn)
            {
                var username = authService.Username;
                usernameInLoginForm.text = username;
                usernameInSwitchUserForm.text = username;
                // Fills the name field too, so that Switch User opens a login form that already
                // holds the current name.
                this.username.text = username;
            }

            // Runs on every Show, so the channel list is rebuilt each time the screen opens.
            InitializeUpdateChannel();
        }



        public void Hide()
        {
            // Also starts the overlay fade-out, which deactivates the overlay when it ends, so
            // hiding during a request clears the overlay as well.
            loginScreen.SetActive(false);
            HideConnectionOverlayForm();
        }



        public void ShowConnectionOverlayForm()
        {
            // The child at index 2 is hidden only when the login service is used and a content
            // update is needed. The cast requires lorveVioSetup to be a LorveVioSetup in that
            // case.
            if (lorveVioSetup.UseLoginService && ((LorveVioSetup)lorveVioSetup).DeploymentServiceBehaviour.IsContentUpdateNecessary)
            {
                Transform loginText = connectionFormOverlay.transform.GetChild(2);
                loginText.gameObject.SetActive(false);
            }

            connectionFormOverlay.SetActive(true);
            connectionFader.FadeIn(0.5f, null);
        }



        public void HideConnectionOverlayForm()
        {
            // Deactivation waits for the fade-out's completion callback, so the overlay stays
            // visible while it slides out.
            connectionFader.FadeOut(0.5f, () => { connectionFormOverlay.SetActive(false); });
        }



        void Awake()
        {
            // Must run first: the fader creation and the auto-login branch below read the injected
            // unityProvider and lorveVioSetup.
            IoCContainer.Instance.BuildUp(this);
            loginButton.onClick.AddListener(HandleLoginButtonClick);
            switchUserButton.onClick.AddListener(HandleSwitchUserButtonClick);

            cancelButtonInLoginForm.onClick.AddListener(HandleCancelButtonClick);
            cancelButtonInSwitchUserForm.onClick.AddListener(HandleCancelButtonClick);
            exitButtonInRestartForm.onClick.AddListener(HandleRestartExitButtonClick);
            laterButtonInRestartForm.onClick.AddListener(HandleRestartLaterButtonClick);
            offlineButtonInConnectionOverlayForm.onClick.AddListener(HandleOfflineButtonClick);

            connectionFader = Fader.Create(connectionAnimationCurve, unityProvider);
            // Starting faded out at 0 means the first FadeIn begins with the overlay fully hidden
            // and lowered.
            connectionFader.SetFaderValue(FadeState.FadedOut, 0);
            connectionFader.FadeInEvent += ConnectionFader_FadeEvent;
            connectionFader.FadeOutEvent += ConnectionFader_FadeEvent;

            // With auto-login, the toggle starts on, the credential group is hidden, and the
            // listener shows it again when the toggle is cleared. The listener is added after isOn
            // is set, so that assignment does not call it.
            if (lorveVioSetup.AutoLoginEnabled)
            {
                autologinUserToggle.isOn = true;
                loginGroup.SetActive(false);

                autologinUserToggle.onValueChanged.AddListener(HandleAutologinUserToggleValueChanged);
            }
            else
            {
                autologinUserToggle.isOn = false;
                autoLoginGroup.SetActive(false);
            }
            // Leaves the screen hidden whatever state the scene was saved in; the overlay fade-out
            // starts from the value 0 set above.
            Hide();
        }



        private void ConnectionFader_FadeEvent(object sender, FadeEventArgs e)
        {
            var rectTransform = connectionFormOverlay.transform as RectTransform;
            // The fade value sets the bottom offset: 0 gives -100, 0.5 gives -50 and 1 gives 0, so
            // the overlay slides up as it fades in.
            var newOffset = -100 + 100 * e.FadeValue;
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, newOffset);
        }



        private void ShowAppRestartWindow(bool show)
        {
            appRestartForm.gameObject.SetActive(show);
        }



        private void HandleLoginButtonClick()
        {
            // validate user input
            if (!autologinUserToggle.isOn)
            {
                // Input is checked only when auto-login is off; an empty name or password shows
                // "Credentials Required" and sends no request.
                if (String.IsNullOrEmpty(username.text) || String.IsNullOrEmpty(password.text))
                {
                    errorMessage.SetTextId("Credentials Required");
                    return;
                }
            }

            // show connection overlay screen
            ShowConnectionOverlayForm();

            // send login request
            var deviceId = SystemInfoUtils.DeviceUniqueIdentifier;
            // With the toggle on, the configured AutoLoginCredentials are used and the input
            // fields are ignored; the device id is only used for typed credentials.
            var credentials = autologinUserToggle.isOn ? lorveVioSetup.AutoLoginCredentials : new Credentials(username.text, password.text, deviceId);

            // Removing before adding keeps a single subscription when the button is clicked again
            // before a reply; the handler also removes itself after the first result.
            authService.AuthRequestFinishedEvent -= HandleAuthRequestFinished;
            authService.AuthRequestFinishedEvent += HandleAuthRequestFinished;
            authService.Authorize(credentials);
        }



        private void HandleAuthRequestFinished(object sender, AuthRequestEventArgs e)
        {
            // Unsubscribes at once, so each Authorize call is answered by exactly one run of this
            // handler.
            authService.AuthRequestFinishedEvent -= HandleAuthRequestFinished;
            HideConnectionOverlayForm();

            switch (e.Status)
            {
                case AuthRequestStatus.LoginSuccessful:
                    // The channel is checked only after login succeeds, against the rights
                    // authService holds at that point; a failed check leaves the overlay hidden
                    // and the form open with an error.
                    if (IsUpdateChannelValid())
                    {
                        authService.SetReleaseChannel(updateChannel.Items[updateChannel.SelectedIndex].Caption);

                        // When no LorveVioApp is set, login finishes at once. Otherwise the
                        // restart form decides: Later raises the success event, and Exit quits the
                        // app.
                        if (lorveVioSetup.LorveVioApp == null)
                        {
                            OnLoginSuccessful();
                            Hide();
                        }
                        else
                        {
                            ShowAppRestartWindow(true);
                        }
                    }
                    else
                    {
                        errorMessage.SetTextId("Not allowed to use chosen release channel");
                    }

                    break;
                case AuthRequestStatus.InvalidUserOrPassword:
                    errorMessage.SetTextId("Invalid Credentials");
                    break;
                case AuthRequestStatus.MissingRight:
                    errorMessage.SetTextId("Not allowed to read experience");
                    break;
                default:
                    // Every other status, including ones not listed here, is shown as a server
                    // error.
                    errorMessage.SetTextId("Server Error");
                    break;
            }
        }



        private void InitializeUpdateChannel()
        {
            // In the editor the full list, including Internal, stays available.
            if (Application.isEditor)
            {
                return;
            }

            var items = updateChannel.Items;
            updateChannel.ClearItems();
            foreach (var item in items)
            {
                if (item.Caption != InternalChannel)
                {
                    updateChannel.AddItems(item);
                }
            }
            // Shows as many rows as the list keeps.
            updateChannel.ItemsToDisplay = updateChannel.Items.Length;
        }



        private bool IsTestReleaseChannel()
        {
            // Both channel checks return false while the auto-login toggle is on.
            return updateChannel.Items[updateChannel.SelectedIndex].Caption == TestChannel && !autologinUserToggle.isOn;
        }



        private bool IsInternalReleaseChannel()
        {
            return updateChannel.Items[updateChannel.SelectedIndex].Caption == InternalChannel && !autologinUserToggle.isOn;
        }



        /// <summary>
        /// The restricted channels are checked first. For example, with Test selected, the toggle
        /// off and HasTestReleaseRight false, this returns false and the login handler shows the
        /// release-channel error. Any other caption, or any channel under auto-login, returns true.
        /// </summary>
        private bool IsUpdateChannelValid()
        {
            if (IsInternalReleaseChannel())
            {
                return authService.IsRoot;
            }

            if (IsTestReleaseChannel())
            {
                return authService.HasTestReleaseRight;
            }

            return true;
        }


        private void HandleSwitchUserButtonClick()
        {
            // Only swaps the forms; the name field keeps the value that Show filled in.
            switchUserForm.SetActive(false);
            loginForm.SetActive(true);
        }



        private void HandleCancelButtonClick()
        {
            Hide();
        }



        private void HandleRestartExitButtonClick()
        {
            // Application.Quit has no effect in the Unity editor.
            Application.Quit();
        }



        private void HandleRestartLaterButtonClick()
        {
            // Closes the restart form and finishes the login without restarting the app.
            ShowAppRestartWindow(false);

            OnLoginSuccessful();
            Hide();
        }



        private void HandleOfflineButtonClick()
        {
            // Raises LoginSuccessfulEvent without an authorization result, and Hide fades the
            // connection overlay out.
            ShowAppRestartWindow(false);
            OnLoginSuccessful();
            Hide();
        }



        private void HandleAutologinUserToggleValueChanged(bool b)
        {
            loginGroup.SetActive(!b);
        }



        /// <summary>
        /// Raises LoginSuccessfulEvent only when something has subscribed to it.
        /// </summary>
        private void OnLoginSuccessful()
        {
            var handler = LoginSuccessfulEvent;
            if (handler != null)
            {
                LoginSuccessfulEvent(this, EventArgs.Empty);
            }
        }
    }
}
