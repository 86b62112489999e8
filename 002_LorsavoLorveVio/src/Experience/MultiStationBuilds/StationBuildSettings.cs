using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.MultiStationBuilds
{
    /// <summary>
    /// Asset with Settings for station independent builds.
    /// </summary>
    [System.Serializable]
    public class StationBuildSettings : ScriptableObject
    {
        public List<StationBuildSetting> itsListScenes = new List<StationBuildSetting>();

        public string itsProjectName = "ml_project";

        public string itsExportPath = "export";

        public string itsEditorConfigPath = "../ConfigIn";

        /// <summary>
        /// list of station-build names for popups without memory allocation
        /// </summary>
        private string[] stationNamesCache = new string[0];

        /// <summary>
        /// Gets the name of the current station as given
        /// through the content of the productname.txt file
        /// </summary>
        /// <returns>The current station ID.</returns>
        public static string GetCurrentStationID()
        {
            Object productName = Resources.Load("productname");
            var asset = productName as TextAsset;
            if (asset != null)
            {
                return ProjectUtil.SanitizeName(asset.text);
            }
            return "Undefined";
        }

        /// <summary>
        /// Refreshs the cache of station names.
        /// </summary>
        private void RefreshStationNames()
        {
            if (itsListScenes.Count != this.stationNamesCache.Length)
            {
                // resize cache if number of project builds changed
                this.stationNamesCache = new string[itsListScenes.Count];
            }
            for (int i = 0; i < this.stationNamesCache.Length; i++)
            {
                this.stationNamesCache[i] = itsListScenes[i].itsName;
            }
        }

        /// <summary>
        /// Gets the station names.
        /// </summary>
        /// <returns>The station names.</returns>
        public string[] GetStationNames()
        {
            this.RefreshStationNames();
            return this.stationNamesCache;
        }

        /// <summary>
        /// Refreshs the station names.
        /// </summary>
        public void Refresh()
        {
            this.RefreshStationNames();
        }

        /// <summary>
        /// Gets the setting by the id.
        /// </summary>
        /// <returns>The setting by the id.</returns>
        /// <param name="id">The identifier.</param>
        public StationBuildSetting GetSettingByID(string id)
        {
            for (int i = 0; i < itsListScenes.Count; i++)
            {
                if (id == itsListScenes[i].itsName)
                {
                    return itsListScenes[i];
                }
            }
            return null;
        }
    }
}
