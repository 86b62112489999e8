/*
 * Runs end-to-end login tests on the one-scene app config. Each test drives the login form through
 * TypeLogin and StepUntil. It then checks the error label's text id, whether the app scene became
 * active, and the state of the AuthenticationService held by the IoC container. The cases cover
 * the message for each cause of a failed sign-in and the sync and load after a correct password.
 * They also cover the stored token across Host.Reset, auto-login, the connection overlay's slide,
 * layout orientation and per-channel rights. Which account gets which outcome depends on the
 * accounts the local sign-in server knows.
 */
using System.Linq;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Security;
using Lorsavo.LorveVio.MLC.Authorization;
using Lorsavo.LorveVio.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Login
{
    public class LoginTests : LoginTest
    {
        /// <summary>
        /// Resolved on every access instead of cached, so after Host.Reset it reads whatever
        /// instance the container then holds.
        /// </summary>
        private AuthenticationService Auth { get { return IoCContainer.Instance.Resolve<AuthenticationService>(); } }

        private GameObject Form(string name) { return StartScene.Get<GameObject>(scene.LoginScreen, name); }

        [Fact]
        public void LoginScreenShowsWhyASignInFails()
        {
            StartLogin("apps/one-scene.xml");

            TypeLogin("ben", "");
            // An empty password is refused after a single frame, and the overlay check below
            // confirms no connection form came up.
            Host.Step();
            Assert.Equal("Credentials Required", Message);
            Assert.False(Form("connectionFormOverlay").activeSelf);

            TypeLogin("ben", "wrong");
            StepUntil(() => Message == "Invalid Credentials");
            Assert.Equal("Invalid Credentials", Message);

            // This account signs in but lacks the read right for the experience, so the session
            // must not count as logged in.
            TypeLogin("carl", "secret");
            StepUntil(() => Message == "Not allowed to read experience");
            Assert.Equal("Not allowed to read experience", Message);
            Assert.False(Auth.IsLoggedIn());

            // With the sign-in server gone, the request fails with a server error instead of a
            // credentials message.
            StopSignIn();
            TypeLogin("ben", "secret");
            StepUntil(() => Message == "Server Error");
            Assert.Equal("Server Error", Message);
            Assert.False(AppLoaded);
        }

        [Fact]
        public void RightPasswordSyncsAndLoadsTheApp()
        {
            StartLogin("apps/one-scene.xml");
            TypeLogin("ben", "secret");
            StepUntil(() => AppLoaded);

            Assert.True(AppLoaded);
            Assert.False(scene.IsLoginScreenShown);
            // Keeps only log lines ending in "sync ok" without WARN and expects exactly two, in
            // order: content sync first, then user file sync.
            Assert.Equal(new[] { "sync ok", "user file sync ok" }, log.Where(l => l.EndsWith("sync ok") && !l.Contains("WARN")).ToArray());
            Assert.Equal("ben", Auth.Username);
        }

        [Fact]
        public void StoredLoginRenewsAtTheNextStartAndLogoutClearsIt()
        {
            StartLogin("apps/one-scene.xml");
            TypeLogin("ben", "secret");
            StepUntil(() => AppLoaded);
            string firstToken = Auth.Token;

            // The second start gets no typed login, so loading the app proves the stored login was
            // used. The changed token shows it was renewed, not reused.
            Host.Reset();
            StartLogin("apps/one-scene.xml");
            StepUntil(() => AppLoaded);
            Assert.True(AppLoaded);
            Assert.False(scene.IsLoginScreenShown);
            Assert.NotEqual(firstToken, Auth.Token);

            // Opening the login screen while logged in shows the switch-user form with the stored
            // username, not the login form.
            scene.LoginScreen.Show();
            Assert.False(Form("appRestartForm").activeSelf);
            Assert.True(Form("switchUserForm").activeSelf);
            Assert.False(Form("loginForm").activeSelf);
            Assert.Equal("ben", StartScene.Get<Text>(scene.LoginScreen, "usernameInSwitchUserForm").text);

            Auth.Logout();
            Assert.False(Auth.IsLoggedIn());
            Assert.Null(Auth.Username);
        }

        [Fact]
        public void ARejectedStoredLoginLogsOutAndShowsTheLoginScreen()
        {
            StartLogin("apps/one-scene.xml");
            TypeLogin("ben", "secret");
            StepUntil(() => AppLoaded);
            // A token the sign-in service did not sign.
            string token = Auth.Token;
            // Keeps everything up to the last '.', replaces the rest, and stores the result under
            // the key the next start reads.
            SecurePlayerPrefs.SetString("auth.token", token.Substring(0, token.LastIndexOf('.')) + ".forged");

            Host.Reset();
            StartLogin("apps/one-scene.xml");
            StepUntil(() => scene.IsLoginScreenShown);

            Assert.True(scene.IsLoginScreenShown);
            Assert.False(Auth.IsLoggedIn());
            Assert.False(AppLoaded);
        }

        [Fact]
        public void AutoLoginSendsTheConfiguredCredentials()
        {
            // Credentials passed at build time are sent without typing, and the login group stays
            // hidden.
            StartLogin("apps/one-scene.xml", new Credentials("anna", "secret", "device"));
            StepUntil(() => AppLoaded);

            Assert.True(AppLoaded);
            Assert.Equal("anna", Auth.Username);
            Assert.False(StartScene.Get<GameObject>(scene.LoginScreen, "loginGroup").activeSelf);
        }

        [Fact]
        public void ConnectionOverlaySlidesInDuringTheRequestAndOutAfter()
        {
            StartLogin("apps/one-scene.xml");
            StepUntil(() => scene.IsLoginScreenShown);
            GameObject overlay = Form("connectionFormOverlay");
            var rect = (RectTransform)overlay.transform;
            Assert.False(overlay.activeSelf);

            TypeLogin("ben", "wrong");
            // The overlay turns active immediately on submit, before any frame is stepped, and
            // turns inactive once the error message is shown.
            Assert.True(overlay.activeSelf);
            StepUntil(() => Message == "Invalid Credentials");
            Assert.False(overlay.activeSelf);

            scene.LoginScreen.ShowConnectionOverlayForm();
            Host.Step(10);
            Assert.True(overlay.activeSelf);
            // After 10 of the slide's frames, offsetMin.y lies strictly between -100 and its later
            // value. After 30 more frames it sits at 0 within 3 decimals.
            float halfway = rect.offsetMin.y;
            Host.Step(30);
            Assert.True(halfway > -100 && halfway < rect.offsetMin.y);
            Assert.Equal(0f, rect.offsetMin.y, 3);

            scene.LoginScreen.HideConnectionOverlayForm();
            // Hiding slides it back to -100 over 40 frames and deactivates the overlay.
            Host.Step(40);
            Assert.False(overlay.activeSelf);
            Assert.Equal(-100f, rect.offsetMin.y, 3);
        }

        [Fact]
        public void OrientationSwitchFollowsTheScreenShape()
        {
            var grid = new GameObject("Grid").AddComponent<GridLayoutGroup>();
            var holder = new GameObject("Login");
            // The holder stays inactive so the private grid field can be set by reflection before
            // activation runs the component's startup code.
            holder.SetActive(false);
            var orientationSwitch = holder.AddComponent<LoginOrientationSwitch>();
            typeof(LoginOrientationSwitch).GetField("gridLayoutGroup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(orientationSwitch, grid);
            // A 1280x720 screen is wider than tall and expects a horizontal start axis. 1080x1920
            // is taller than wide and expects a vertical one after a frame.
            Host.SetScreenSize(1280, 720);
            holder.SetActive(true);
            Assert.Equal(GridLayoutGroup.Axis.Horizontal, grid.startAxis);

            Host.SetScreenSize(1080, 1920);
            Host.Step();
            Assert.Equal(GridLayoutGroup.Axis.Vertical, grid.startAxis);
        }

        [Fact]
        public void ReleaseChannelsHideInternalAndTestNeedsItsRight()
        {
            StartLogin("apps/one-scene.xml");
            TypeLogin("ben", "secret", "Test");
            var channels = StartScene.Get<Kender.uGUI.ComboBox>(scene.LoginScreen, "updateChannel");
            // Only Release and Test are offered in the channel list.
            Assert.Equal(new[] { "Release", "Test" }, channels.Items.Select(i => i.Caption).ToArray());
            StepUntil(() => Message == "Not allowed to use chosen release channel");
            Assert.Equal("Not allowed to use chosen release channel", Message);
            Assert.False(AppLoaded);

            // This account holds the Test release right, so the same channel choice loads the app,
            // with Test as the active channel and no root right.
            TypeLogin("anna", "secret", "Test");
            StepUntil(() => AppLoaded);
            Assert.True(AppLoaded);
            Assert.Equal(ReleaseChannel.Test, Auth.ReleaseChannel);
            Assert.True(Auth.HasTestReleaseRight);
            Assert.False(Auth.IsRoot);
        }
    }
}
