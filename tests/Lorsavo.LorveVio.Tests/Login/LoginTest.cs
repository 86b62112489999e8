/*
 * Runs the start scene against two local helper processes that each test starts and stops: a
 * sign-in server and a WebDAV content server serving ServerRoot. The sign-in server binds port 0,
 * and its real port is read from the first line it prints. The constructor needs that address
 * before any WriteSettings call, because every settings file it writes, in the Release and Test
 * channel folders and in the persistent data path, names it. Tests call StartLogin, then
 * TypeLogin, then StepUntil while requests run. Dispose stops both processes before the base
 * cleanup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lorsavo.LorveVio.MLC.Authorization;
using Lorsavo.LorveVio.Player;
using Lorsavo.LorveVio.Tests.Start;
using UnityEngine;

namespace Lorsavo.LorveVio.Tests.Login
{
    /// <summary>
    /// The start scene with the login service on, against the sign-in stand-in (stubs/SignIn) and a
    /// WebDAV content server (rclone) on free ports of 127.0.0.1, both started and stopped here.
    /// The local project settings point the sign-in at the stand-in; the server holds content
    /// version 1 in its Release and Test folders until a test changes it.
    /// </summary>
    public abstract class LoginTest : StartTest
    {
        protected readonly string ServerRoot;
        protected readonly string ContentUri;
        private readonly Process signIn;
        private readonly string signInLocation;
        private Process webDav;
        /// <summary>
        /// Field initializers run before the constructor body, so the port is already chosen when
        /// ContentUri and StartWebDav use it.
        /// </summary>
        private readonly int webDavPort = FreePort();

        protected LoginTest()
        {
            string stubs = Path.Combine(RepositoryRoot(), "stubs/SignIn");
            signIn = Run("python3", "\"" + Path.Combine(stubs, "signin_server.py") + "\" --port 0");
            // ReadLine blocks until the server prints its first line, so the constructor waits for
            // it to start. The third space-separated word becomes the port; a line with fewer
            // words makes the indexing throw.
            signInLocation = "http://127.0.0.1:" + signIn.StandardOutput.ReadLine().Split(' ')[2];
            ServerRoot = Path.Combine(Root, "server");
            ContentUri = "http://127.0.0.1:" + webDavPort + "/";
            // Both channel folders start at content version 1, the same version the local settings
            // are given below.
            ServerContent("Release", "1");
            ServerContent("Test", "1");
            WriteSettings(Path.Combine(Application.persistentDataPath, "project-settings.json"), "1");
            // Started last, after the content files exist, so the server's first request already
            // finds them.
            StartWebDav();
        }

        public override void Dispose()
        {
            // Both stop methods do nothing when their process is already gone, so tests that
            // stopped one themselves still dispose without error.
            StopWebDav();
            StopSignIn();
            base.Dispose();
        }

        protected void StartWebDav()
        {
            webDav = Run("rclone", "serve webdav \"" + ServerRoot + "\" --addr 127.0.0.1:" + webDavPort);
            // Polls up to 200 times at 25 ms, about 5 seconds, for the port to accept a
            // connection. If it never does, the loop just ends and no error is raised.
            for (int i = 0; i < 200 && !Accepts(webDavPort); i++) Thread.Sleep(25);
        }

        protected void StopSignIn()
        {
            // A test that already called StopSignIn, such as the server-error case, reaches this
            // return when Dispose runs.
            if (signIn.HasExited) return;
            signIn.Kill();
            signIn.WaitForExit();
        }

        protected void StopWebDav()
        {
            if (webDav == null) return;
            webDav.Kill();
            webDav.WaitForExit();
            // Clearing the field makes a second StopWebDav a no-op and lets StartWebDav start a
            // fresh process.
            webDav = null;
        }

        /// <summary>The channel folder on the server with project settings of the given content version.</summary>
        protected string ServerContent(string channel, string version)
        {
            string folder = Path.Combine(ServerRoot, channel);
            WriteSettings(Path.Combine(folder, "project-settings.json"), version);
            return folder;
        }

        protected StartScene StartLogin(string config, Credentials autoLogin = null)
        {
            scene = StartScene.Build(config, true, true, autoLogin, ContentUri);
            scene.Start();
            // Three frames let the newly started scene run its first updates before the test goes
            // on.
            Host.Step(3);
            return scene;
        }

        /// <summary>Steps frames in real time until the condition holds (the requests run on worker threads).</summary>
        protected static void StepUntil(Func<bool> condition)
        {
            // Up to 1000 rounds of one frame plus 10 ms, roughly 10 seconds. Nothing fails when
            // the condition never holds; the callers' own asserts catch that.
            for (int i = 0; i < 1000 && !condition(); i++)
            {
                Host.Step();
                Thread.Sleep(10);
            }
            // Forty more frames let work started once the condition turned true finish before the
            // caller asserts.
            Host.Step(40);
        }

        protected void TypeLogin(string username, string password, string channel = "Release")
        {
            StepUntil(() => scene.IsLoginScreenShown);
            var channels = StartScene.Get<Kender.uGUI.ComboBox>(scene.LoginScreen, "updateChannel");
            // Selects the item whose caption equals the channel name; FindIndex gives -1 when none
            // matches.
            channels.SelectedIndex = Array.FindIndex(channels.Items, item => item.Caption == channel);
            // Clearing the log here leaves later log assertions with only the messages from this
            // attempt.
            log.Clear();
            scene.TypeLogin(username, password);
        }

        protected string Message
        {
            // Returns the localization text id of the error label, so tests compare ids, not
            // displayed text.
            get { return StartScene.Get<Lorsavo.LorveVio.Experience.Localization.TextLocalization>(scene.LoginScreen, "errorMessage").TextId; }
        }

        protected bool AppLoaded { get { return scene.AppScene.activeSelf; } }

        private void WriteSettings(string path, string version)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Customer and experience ids are fixed; only the sign-in address and the content
            // version vary between files.
            File.WriteAllText(path, "{\"customerId\": 1, \"experienceId\": 7, \"serviceLocation\": \"" + signInLocation
                + "\", \"contentVersion\": \"" + version + "\"}");
        }

        private static Process Run(string program, string arguments)
        {
            // Output is redirected because the constructor reads the sign-in server's port from
            // its standard output.
            return Process.Start(new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
        }

        private static int FreePort()
        {
            // Binding port 0 on loopback makes the OS assign a free port, which is read back and
            // released at once.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool Accepts(int port)
        {
            try
            {
                // A connection that succeeds means something is listening; the client is disposed
                // right away.
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static string RepositoryRoot()
        {
            string dir = Path.GetDirectoryName(typeof(LoginTest).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "Lorsavo.LorveVio.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
