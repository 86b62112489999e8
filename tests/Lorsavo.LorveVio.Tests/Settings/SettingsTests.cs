/*
 * Tests the settings store that the IoC container shares, against a bundled settings file of key =
 * value lines. The first test covers loading and lookup under a context named after a GameObject.
 * It then has ConfigureFromSettings write values into a component's field, property and method
 * when the component is activated and again after later changes, and saves to the local file. The
 * second test covers a missing file and an empty file name. BeforeInitialize seeds the bundled
 * file before the container starts, so the store's initialization reads that content.
 */
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Settings;
using Lorsavo.LorveVio.Tests.Repository;
using UnityEngine;
using Xunit;
using SettingsStore = Lorsavo.LorveVio.Core.Settings.Settings;

namespace Lorsavo.LorveVio.Tests.Settings
{
    public class SettingsTests : RepositoryFixture
    {
        /// <summary>
        /// Target component whose public field, property and method the config entries set by name;
        /// Dim stores its argument so the test can read what the method received.
        /// </summary>
        public class Lamp : MonoBehaviour
        {
            public bool on;
            public int Level { get; set; }
            public float dimmed;
            public void Dim(float value) { dimmed = value; }
        }

        protected override void BeforeInitialize()
        {
            // Runs before initialization, so the store loads this content; the hall. prefix is
            // what the lamp's hall context adds to the bare keys on, level and dim used by the
            // entries below.
            Put(Bundled("settings.xml"), "# lamps\nhall.on = 1\nhall.level = 3\nhall.dim = 0.5\nname = lobby\n");
        }

        // Job 32
        [Fact]
        public void SettingsLoadContextualizeNotifyAndSave()
        {
            // The resolved store is the container's shared instance, so the SetString calls below
            // reach the ConfigureFromSettings on the lamp.
            var settings = IoCContainer.Instance.Resolve<SettingsStore>();
            Assert.True(Wait(settings.Initialization));
            Assert.Equal("lobby", settings.GetString("name", null));

            var root = new GameObject("root");
            var hall = new GameObject("hall");
            hall.transform.SetParent(root.transform, false);
            // Only hall carries a context, so a lookup from the lamp resolves level as hall.level
            // and gives 3, while level without a context finds no such key and gives null.
            hall.AddComponent<SettingsContext>().contextType = SettingsContext.ContextType.GameObjectName;
            var lamp = new GameObject("lamp");
            lamp.transform.SetParent(hall.transform, false);
            // The lamp stays inactive while the private configEntries field is set through
            // reflection; nothing is configured until the lamp is activated further down.
            lamp.SetActive(false);
            lamp.AddComponent<Lamp>();
            var configure = lamp.AddComponent<ConfigureFromSettings>();
            // The first entry names a method the Lamp lacks, yet the later entries are still
            // applied; the IgnoreContext entry reads the bare key name rather than hall.name.
            typeof(ConfigureFromSettings).GetField("configEntries", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(configure, new[]
                {
                    new ConfigureFromSettings.ConfigEntry { ComponentType = "Lamp", MethodName = "Missing", Key = "on" },
                    new ConfigureFromSettings.ConfigEntry { ComponentType = "Lamp", FieldOrPropertyName = "on", Key = "on" },
                    new ConfigureFromSettings.ConfigEntry { ComponentType = "Lamp", FieldOrPropertyName = "Level", Key = "level" },
                    new ConfigureFromSettings.ConfigEntry { ComponentType = "Lamp", MethodName = "Dim", Key = "dim" },
                    new ConfigureFromSettings.ConfigEntry { ComponentType = "Lamp", FieldOrPropertyName = "on", Key = "name", IgnoreContext = true },
                });
            Assert.Equal("3", settings.GetString("level", lamp));
            Assert.Null(settings.GetString("level", null));
            // A context on a root object counts as well.
            var top = new GameObject("hall");
            // This object has no parent, yet its own context still turns level into hall.level.
            top.AddComponent<SettingsContext>().contextType = SettingsContext.ContextType.GameObjectName;
            Assert.Equal("3", settings.GetString("level", top));

            // Activation applies the entries: hall.on = 1 gives true, hall.level = 3 gives 3 and
            // hall.dim = 0.5 reaches Dim as 0.5.
            lamp.SetActive(true);
            var l = lamp.GetComponent<Lamp>();
            Assert.True(l.on);
            Assert.Equal(3, l.Level);
            Assert.Equal(0.5f, l.dimmed);

            // Changes reach the live target at once: name = 0 makes on false through the
            // IgnoreContext entry, and hall.level = 7 sets Level to 7.
            settings.SetString("name", "0");
            settings.SetString("hall.level", "7");
            Assert.False(l.on);
            Assert.Equal(7, l.Level);

            // Save writes the local copy in the same key = value form, and GetAllSettings lists
            // keys with their full prefix.
            settings.Save();
            var saved = File.ReadAllText(Local("settings.xml"));
            Assert.Contains("hall.level = 7", saved);
            Assert.Contains("name = 0", saved);
            Assert.Contains(new KeyValuePair<string, string>("hall.level", "7"), settings.GetAllSettings());

            // A destroyed ConfigureFromSettings configures nothing any more.
            Object.Destroy(configure);
            // Object.Destroy takes effect only at the end of the frame, so a step must pass before
            // the change to 9 is made.
            Host.Step();
            settings.SetString("hall.level", "9");
            Assert.Equal(7, l.Level);
        }

        [Fact]
        public void MissingOrDefaultSettings()
        {
            // A file that does not exist makes Initialization end with an error, and lookups then
            // give null.
            var missing = new SettingsStore(nonLocalized, "none.xml");
            Assert.NotNull(WaitError(missing.Initialization));
            Assert.Null(missing.GetString("a", null));

            // An empty file name needs no load, so Initialization already holds true without
            // waiting; the store starts empty and Save still writes the local settings.xml, here
            // the single line a = b.
            var defaults = new SettingsStore(nonLocalized, "");
            Assert.True(defaults.Initialization.Data);
            defaults.SetString("a", "b");
            defaults.Save();
            Assert.Equal("a = b", File.ReadAllText(Local("settings.xml")).Trim());
        }
    }
}
