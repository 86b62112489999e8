/*
 * Checks how ProjectUtil derives the station id from productname.txt and looks up that station's
 * config path in StationBuildSettings.json.
 */
using System.IO;
using Lorsavo.LorveVio.Experience.MultiStationBuilds;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Project
{
    public class StationBuildTests : EngineTest
    {
        [Fact]
        public void ProjectUtilReadsTheStationAndItsConfigPathsFromTheBuildSettings()
        {
            string resources = Path.Combine(Application.dataPath, "Resources");
            Directory.CreateDirectory(resources);
            // Before productname.txt exists the id falls back to "Undefined".
            Assert.Equal("Undefined", ProjectUtil.GetCurrentStationId());
            File.WriteAllText(Path.Combine(resources, "productname.txt"), "Hall A/East wing");
            File.WriteAllText(Path.Combine(resources, "StationBuildSettings.json"),
                "{\"itsListScenes\":[{\"itsName\":\"Hall_A-East_wing\",\"itsConfigPath\":\"east\"},{\"itsName\":\"Lobby\"}]}");

            // The product name is sanitized, the space becoming "_" and the slash "-", which gives
            // the entry name in the settings.
            Assert.Equal("Hall_A-East_wing", ProjectUtil.GetCurrentStationId());
            Assert.Equal("../ConfigIn/east", ProjectUtil.GetEditorConfigPath());
            Assert.Equal(Path.Combine(Path.Combine(Application.dataPath, "../ConfigIn/east"), "ProjectSetup.xml"), ProjectUtil.GetProjectSetupPath());
            // An entry without itsConfigPath reports its own name as ConfigPath.
            Assert.Equal("Lobby", ProjectUtil.LoadStationBuildSettings().GetSettingByID("Lobby").ConfigPath);
            Assert.Null(ProjectUtil.SanitizeName(null));
        }
    }
}
