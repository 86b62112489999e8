/*
 * Tests content deployment against a WebDAV server provided by LoginTest. A changed release is
 * mirrored into the persistent data folder before the app loads, and an unchanged one leaves local
 * files alone. A server that is down while an update is pending shows the content error screen.
 * WebDAVUtils listings and WebDAVSync are then driven directly, and OnlineSync is wired by
 * reflection and walked through its question, confirmation and completion panels.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Networking;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.OnlineSynchronization;
using Lorsavo.LorveVio.Experience.Project;
using Lorsavo.LorveVio.MLC.Authorization;
using Lorsavo.LorveVio.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using FileStatEntry = Lorsavo.LorveVio.Core.Utils.FileUtils.FileStatEntry;

namespace Lorsavo.LorveVio.Tests.Login
{
    public class ContentSyncTests : LoginTest
    {
        private static readonly Credentials Ben = new Credentials("ben", "secret", "device");

        /// <summary>
        /// Local files live under Application.persistentDataPath, the folder the login sync mirrors
        /// into.
        /// </summary>
        private static string Local(string path) { return Path.Combine(Application.persistentDataPath, path); }

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void ChangedContentIsMirroredBeforeTheAppLoads()
        {
            // The server release is given content version 2 and the app file. Local old.txt has no
            // server counterpart, so the mirror must delete it.
            string release = ServerContent("Release", "2");
            Write(Path.Combine(release, "apps/server.xml"), File.ReadAllText(Repo("apps/one-scene.xml")));
            Write(Local("old.txt"), "gone from the server");

            StartLogin("apps/server.xml", Ben);
            StepUntil(() => AppLoaded);

            Assert.True(AppLoaded);
            Assert.True(File.Exists(Local("apps/server.xml")));
            Assert.False(File.Exists(Local("old.txt")));
            Assert.Equal("2", scene.Setup.ProjectSettings.ContentVersion);
            Assert.False(scene.DeploymentService.IsContentUpdateNecessary);
        }

        [Fact]
        public void UnchangedServerChangesNothing()
        {
            // With the version unchanged at 1, no sync runs, so this extra server file never
            // reaches the device.
            Write(Path.Combine(ServerRoot, "Release/apps/extra.xml"), "<mlc/>");

            StartLogin("apps/one-scene.xml", Ben);
            StepUntil(() => AppLoaded);

            Assert.True(AppLoaded);
            Assert.Equal(1, Count("Content is up to date: version 1"));
            Assert.False(File.Exists(Local("apps/extra.xml")));
        }

        [Fact]
        public void ServerDownWhileAnUpdateIsPendingShowsTheContentErrorScreen()
        {
            // An update found at an earlier start was not done.
            PlayerPrefs.SetInt("content.update-pending", 1);
            // With the server stopped, the pending update can be neither checked nor fetched, so
            // the app must not load.
            StopWebDav();

            StartLogin("apps/one-scene.xml", Ben);
            // Reads the deployment service's contentErrorScreen field, the screen the test waits
            // on.
            var errorScreen = StartScene.Get<GameObject>(scene.DeploymentService, "contentErrorScreen");
            StepUntil(() => errorScreen.activeSelf);

            Assert.True(errorScreen.activeSelf);
            Assert.False(AppLoaded);
            Assert.Null(scene.Setup.LorveVioApp);
        }

        [Fact]
        public void WebDAVListsAFolderAndSyncMirrorsItsTree()
        {
            string release = Path.Combine(ServerRoot, "Release");
            Write(Path.Combine(release, "a.txt"), "12345");
            Write(Path.Combine(release, "sub/b.txt"), "123");
            var uri = new System.Uri(ContentUri + "Release/");

            List<FileStatEntry> files = null;
            // A plain listing covers one level: sizes come in bytes (a.txt holds five), and sub is
            // listed as a folder with no children yet. project-settings.json is already in the
            // server release.
            Assert.True(WebDAVUtils.WebDAVFileList(uri, ref files));
            Assert.Equal(new[] { "a.txt", "project-settings.json", "sub" }, files.Select(f => f.name).OrderBy(n => n).ToArray());
            Assert.Equal(5, files.Single(f => f.name == "a.txt").size);
            Assert.True(files.Single(f => f.name == "sub").isDir);
            Assert.Empty(files.Single(f => f.name == "sub").children);

            // The recursive listing fills in the folder's children.
            Assert.True(WebDAVUtils.WebDAVFileListRecursive(uri, ref files));
            Assert.Equal("b.txt", files.Single(f => f.name == "sub").children.Single().name);

            List<FileStatEntry> missing = files;
            // A failed listing returns false and leaves the caller's list reference as it was.
            Assert.False(WebDAVUtils.WebDAVFileList(new System.Uri(ContentUri + "Nowhere/"), ref missing));
            Assert.Same(files, missing);

            string local = Path.Combine(Root, "mirror");
            Write(Path.Combine(local, "a.txt"), "1");
            Write(Path.Combine(local, "stale.txt"), "x");
            var sync = new WebDAVSync(uri, local);
            // Four changes are found: a.txt differs, project-settings.json and sub/b.txt are new,
            // and stale.txt must be removed. Three of these are downloads.
            Assert.True(sync.Check());
            Assert.Equal(4, sync.ChangedFileCount);
            Assert.True(sync.Sync());
            // Progress counts bytes of the three downloaded files and reaches exactly the total to
            // download.
            Assert.Equal(sync.BytesToDownload, sync.ProgressBytes);
            Assert.Equal(3, sync.FinishedFiles);
            Assert.Equal(1f, sync.ProgressBytesPercent);
            // Only after ApplyUpdate does the mirror match the server, with the downloaded files
            // in place and stale.txt gone.
            sync.ApplyUpdate();

            Assert.Equal("12345", File.ReadAllText(Path.Combine(local, "a.txt")));
            Assert.Equal("123", File.ReadAllText(Path.Combine(local, "sub/b.txt")));
            Assert.False(File.Exists(Path.Combine(local, "stale.txt")));
            // A second Check over the updated mirror finds nothing to change.
            Assert.True(sync.Check());
            Assert.Equal(0, sync.ChangedFileCount);

            // A base without the trailing slash fetches from that folder, not from its parent.
            var bare = new WebDAVSync(new System.Uri(ContentUri + "Release"), Path.Combine(Root, "bare"));
            Assert.True(bare.Sync());
            bare.ApplyUpdate();
            Assert.Equal("123", File.ReadAllText(Path.Combine(Root, "bare/sub/b.txt")));
        }

        [Fact]
        public void OnlineSyncShowsTheChangesAndAppliesThem()
        {
            Write(Path.Combine(ServerRoot, "core/ProductName/Undefined/config.xml"), "<config/>");
            string local = Path.Combine(Root, "writable");
            // The ProjectSetup registered here names the folder the online sync writes into;
            // config.xml is expected there.
            IoCContainer.Initialize(c =>
            {
                c.Register(new MatchMaker());
                c.Register<IProjectSetup>(new ProjectSetup(local));
            });
            var holder = new GameObject("OnlineSync");
            holder.SetActive(false);
            var onlineSync = holder.AddComponent<OnlineSync>();
            int checksDone = 0;
            onlineSync.SyncCheckDoneEvent += (sender, e) => checksDone++;
            var parts = new Dictionary<string, Component>();
            // Every private Component field of OnlineSync gets a new object of its type. Transform
            // fields get a RectTransform, since Unity cannot add a plain Transform as a component.
            foreach (var field in typeof(OnlineSync).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    var part = new GameObject(field.Name).AddComponent(field.FieldType == typeof(Transform) ? typeof(RectTransform) : field.FieldType);
                    parts[field.Name] = field.FieldType == typeof(Transform) ? part.transform : part;
                    field.SetValue(onlineSync, parts[field.Name]);
                }
            }
            // SyncBaseUri is set before the object is activated, so the sync started on activation
            // uses the test server.
            typeof(OnlineSync).GetField("SyncBaseUri", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(onlineSync, ContentUri + "core");
            holder.SetActive(true);

            // The question panel appears once the check has found the one changed file.
            StepUntil(() => parts["transformQuestion"].gameObject.activeSelf);
            Assert.Equal(1, Count("Needs update: changed=1"));

            ((Button)parts["buttonQuestionYes"]).onClick.Invoke();
            StepUntil(() => parts["transformComplete"].gameObject.activeSelf);

            Assert.Equal(1, Count("SYNC OK"));
            Assert.Equal("<config/>", File.ReadAllText(Path.Combine(local, "config.xml")));
            Assert.False(parts["transformProgress"].gameObject.activeSelf);

            // A check that finds nothing changed is done as well; it starts once the sync lets go.
            StepUntil(() => onlineSync.GetSyncObject().CheckAsync());
            StepUntil(() => checksDone == 2);
            Assert.Equal(2, checksDone);
            Assert.Equal(0, onlineSync.GetSyncObject().ChangedFileCount);
        }
    }
}
