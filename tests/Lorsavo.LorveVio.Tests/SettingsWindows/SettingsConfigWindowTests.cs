/*
 * Checks the settings config window against the shared store. The window lists one line per
 * setting, here in key order. A line whose edit has ended updates the store and, through it, a
 * ConfigureFromSettings target, and Save writes the file under persistentDataPath.
 */
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Settings;
using Lorsavo.LorveVio.Experience.Settings;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SettingsStore = Lorsavo.LorveVio.Core.Settings.Settings;

namespace Lorsavo.LorveVio.Tests.SettingsWindows
{
    public class SettingsConfigWindowTests : SettingsWindowTest
    {
        public class Speaker : MonoBehaviour
        {
            public int volume;
        }

        // Job 56: one line a setting; an edited line sets the setting and its configured targets; Save writes the file.
        [Fact]
        public void SettingsConfigWindowListsEditsAndSavesTheSettings()
        {
            // The repository file is written before Start so the app loads it; the speaker stays
            // inactive until its entry is set, so activation applies volume = 3.
            File.WriteAllText(Repo("settings.xml"), "volume = 3\nname = lobby\n");
            Start("apps/two-scenes.xml");
            var speaker = new GameObject("speaker");
            speaker.SetActive(false);
            speaker.AddComponent<Speaker>();
            Set(speaker.AddComponent<ConfigureFromSettings>(), "configEntries", new[]
            {
                new ConfigureFromSettings.ConfigEntry { ComponentType = "Speaker", FieldOrPropertyName = "volume", Key = "volume" },
            });
            speaker.SetActive(true);
            Assert.Equal(3, speaker.GetComponent<Speaker>().volume);

            var window = Window<SettingsConfigWindow>("SettingsConfigWindow");
            window.OpenWindow();
            var lines = window.GetComponentsInChildren<SettingsConfigWindowLine>();
            // Each line pairs a key label with an input that holds the value; name comes first
            // although the file lists volume first.
            Assert.Equal(new[] { "name = lobby", "volume = 3" },
                lines.Select(l => Get<Text>(l, "text").text + " = " + Get<InputField>(l, "input").text).ToArray());

            Get<InputField>(lines[1], "input").text = "7";
            // EditEnded passes the typed value to the store, which also updates the speaker; the
            // text alone is only the field's content.
            lines[1].EditEnded();
            window.Save();

            Assert.Equal("7", IoCContainer.Instance.Resolve<SettingsStore>().GetString("volume", null, null));
            Assert.Equal(7, speaker.GetComponent<Speaker>().volume);
            Assert.Contains("volume = 7", File.ReadAllText(Path.Combine(Application.persistentDataPath, "settings.xml")));
        }
    }
}
