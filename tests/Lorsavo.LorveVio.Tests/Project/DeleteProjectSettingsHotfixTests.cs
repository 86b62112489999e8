/*
 * Tests that the boot script deletes the stored project settings only on the first launch and
 * loads the configured scene on every launch.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Project
{
    public class DeleteProjectSettingsHotfixTests : EngineTest
    {
        static void Launch()
        {
            var go = new GameObject("boot");
            // Kept inactive until sceneName is set, since activation starts the script.
            go.SetActive(false);
            Host.SetSerializedFields(go.AddComponent<DeleteProjectSettingsHotfix>(), "sceneName", "Start");
            go.SetActive(true);
            Host.Step();
        }

        [Fact]
        public void DeletesProjectSettingsOnFirstLaunchOnlyAndLoadsSceneEachTime()
        {
            Host.RegisterScene("Start", () => new GameObject("start scene"));
            string settings = Path.Combine(Application.persistentDataPath, "project-settings.json");
            File.WriteAllText(settings, "{}");

            Launch();
            Assert.False(File.Exists(settings));
            Assert.NotNull(GameObject.Find("start scene"));
            Assert.Null(GameObject.Find("boot"));

            // The first-launch record outlives Host.Reset, so the second launch leaves the
            // recreated file in place.
            Host.Reset();
            File.WriteAllText(settings, "{}");
            Launch();
            Assert.True(File.Exists(settings));
            Assert.NotNull(GameObject.Find("start scene"));
        }
    }
}
