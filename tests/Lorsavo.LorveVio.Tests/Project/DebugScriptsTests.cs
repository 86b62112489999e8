/*
 * Tests for debug and utility scripts that record every Unity log message received during a test
 * and check each script through what it writes there or to disk. Each test builds objects,
 * advances the engine with Host.Step, then compares the recorded lines or files. The log
 * subscription starts in the constructor and ends in Dispose, so the handler lives only as long as
 * one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.Core.UnityUtils.GameObjectFactory;
using Lorsavo.LorveVio.Project;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Project
{
    public class DebugScriptsTests : EngineTest
    {
        /// <summary>
        /// Each entry is the LogType name, a space, then the message, so an exception reads
        /// "Exception ..." and a warning "Warning ...".
        /// </summary>
        readonly List<string> log = new List<string>();
        /// <summary>
        /// Held in a field so Dispose can remove the same delegate instance the constructor added;
        /// a new lambda would not match and would stay subscribed.
        /// </summary>
        readonly Application.LogCallback record;

        public DebugScriptsTests()
        {
            record = (message, stack, type) => log.Add(type + " " + message);
            Application.logMessageReceived += record;
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= record;
            base.Dispose();
        }

        [Fact]
        public void LogCallsLogsLifecycleInUnityOrder()
        {
            var go = new GameObject("probe");
            go.AddComponent<LogCalls>();
            // Two frames let Start run after Awake and OnEnable; deactivating afterwards adds
            // OnDisable as the last call.
            Host.Step(2);
            go.SetActive(false);

            // Keeps only lines mentioning "probe " and takes the text after those 6 characters, so
            // each entry is just the callback name.
            var calls = log.Where(l => l.Contains("probe ")).Select(l => l.Substring(l.IndexOf("probe ") + 6)).ToArray();
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "OnDisable" }, calls);
        }

        [Fact]
        public void RenderTestsLogTheCameraCallbacksEachFrame()
        {
            var camera = new GameObject("cam", typeof(Camera), typeof(MeshRenderer));
            camera.AddComponent<CameraRenderTest>();
            camera.AddComponent<RenderEventTest>();
            Host.Step(2);

            var frame = Time.frameCount;
            // The first frame writes eight lines, the length of the expected list; Skip(8) drops
            // them so only the second frame is compared, and each line is cut after its first "]
            // ".
            Assert.Equal(new[]
            {
                "OnPreCull: cam at: cam Frame: " + frame, "OnPreCull", "OnPreRender",
                "OnPreRender: cam at: cam Frame: " + frame, "OnPreRender",
                "OnRenderObject: cam at: cam Frame: " + frame,
                "OnPostRender: cam at: cam Frame: " + frame, "OnPostRender"
            }, log.Skip(8).Select(l => l.Substring(l.IndexOf("] ") + 2)));
        }

        [Fact]
        public void FactoryFinishedTestLogsWhenItsFactoryFinishesAndFailsWithoutOne()
        {
            var prefab = new GameObject("prefab");
            var go = new GameObject("factory");
            // Inactive while components are added, so the serialized fields are set before Awake
            // and OnEnable run on activation.
            go.SetActive(false);
            var factory = go.AddComponent<GameObjectFactory>();
            Host.SetSerializedFields(factory, "prefabs", new[] { prefab });
            Host.SetSerializedFields(go.AddComponent<GameObjectFactoryFinishedTest>(), "gameObjectFactory", factory);
            go.SetActive(true);
            Host.Step(2);

            // Exactly one finish line, and the clone is parented under the factory object.
            Assert.Single(log, l => l.EndsWith("GameObjectFactory - instantation finished"));
            Assert.Equal("prefab(Clone)", go.transform.GetChild(0).name);

            // Without a factory the script fails at once on AddComponent, before any step, so the
            // last logged line is the NullReferenceException.
            new GameObject("no factory").AddComponent<GameObjectFactoryFinishedTest>();
            Assert.Contains("Exception NullReferenceException", log.Last());
        }

        [Fact]
        public void ShareButtonCapturesAndSharesOneScreenshotAtATime()
        {
            var button = new GameObject("share").AddComponent<TestShareButton>();
            string path = Path.Combine(Application.persistentDataPath, "screenshot.png");
            // Starts with a non-image file, so the LoadImage check below passes only after a
            // capture overwrote it.
            File.WriteAllText(path, "old");

            // The second call comes while the first capture is still pending and is dropped: three
            // calls give two captures and two shares.
            button.ShareScreenShot();
            button.ShareScreenShot();
            Host.Step(3);
            button.ShareScreenShot();
            Host.Step(3);

            var texture = new Texture2D(2, 2);
            Assert.True(texture.LoadImage(File.ReadAllBytes(path)));
            Assert.Equal(Screen.width, texture.width);
            Assert.Equal(2, log.Count(l => l.EndsWith("Created screenshot (0)")));
            Assert.Equal(2, log.Count(l => l == "Log NativeShare: share " + path + " subject '' text 'Share with App: '"));
        }

        [Fact]
        public void SystemProxyIsNullWithItsWarningOnDesktop()
        {
            // On desktop there is no proxy and exactly one log line, the warning.
            Assert.Null(ProxyUtil.GetSystemProxy("http://127.0.0.1/"));
            Assert.StartsWith("Warning Retrieve proxy settings:", log.Single());
        }
    }
}
