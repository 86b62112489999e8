/*
 * Before any test code runs, copies the bundled repository and Resources into the host's
 * streaming-assets and data folders and hooks Unity's log. Start builds the StartScene, runs an
 * optional hook, starts it and steps 60 frames, after which MenuButtons and Count read the result.
 * Dispose unhooks the log so that a finished test stops collecting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.MLC;
using Lorsavo.LorveVio.Player;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Tests.Start
{
    /// <summary>
    /// Runs the player's start scene on a copy of its sample content and resources, collecting the log.
    /// </summary>
    public abstract class StartTest : EngineTest
    {
        protected readonly List<string> log = new List<string>();
        protected StartScene scene;

        protected StartTest()
        {
            // Repo("") is the repository root under the streaming assets path, so config ids given
            // to Start resolve against these copies.
            Copy(Path.Combine(Path.GetDirectoryName(typeof(StartTest).Assembly.Location), "content/Data/StreamingAssets/repo"), Repo(""));
            Copy(Path.Combine(Path.GetDirectoryName(typeof(StartTest).Assembly.Location), "content/Data/Resources"), Path.Combine(Application.dataPath, "Resources"));
            Application.logMessageReceived += Collect;
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= Collect;
            base.Dispose();
        }

        protected LorveVioApp App { get { return scene.Setup.LorveVioApp; } }

        protected static string Repo(string id)
        {
            return Path.Combine(Path.Combine(Application.streamingAssetsPath, "repo"), id);
        }

        protected StartScene Start(string config, bool isLoadConfig = true, Action<StartScene> beforeStart = null)
        {
            scene = StartScene.Build(config, isLoadConfig);
            // The hook runs before Start so that its handlers can catch events raised during
            // start-up.
            if (beforeStart != null) beforeStart(scene);
            scene.Start();
            Host.Step(60);
            return scene;
        }

        protected string[] MenuButtons()
        {
            var menu = UnityEngine.Object.FindObjectOfType<MainMenuLayerBehaviour>();
            // FindObjectOfType returns null when no menu exists, so this works only while the main
            // menu is shown; labels come back in hierarchy order.
            return menu.GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text).ToArray();
        }

        protected int Count(string text)
        {
            // Matches substrings, so the text may be any part of a logged line.
            return log.Count(line => line.Contains(text));
        }

        private void Collect(string condition, string stackTrace, LogType type)
        {
            log.Add(condition);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            // File.Copy without overwrite throws if a target file already exists, so each
            // destination must start without these files.
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
