using System.IO;
using System.Text;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.MultiStationBuilds
{
    /// <summary>
    /// Provides access to utility methods.
    /// </summary>
    public static class ProjectUtil
    {
        #region constant values

        /// <summary>
        /// Name of asset file containing project settings.
        /// </summary>
        private const string ProductNameResource = "productname";

        /// <summary>
        /// Name of asset file containing station settings.
        /// </summary>
        private const string StationSettingsResource = "StationBuildSettings";

        /// <summary>
        /// Default name of settings file read at runtime on various devices.
        /// </summary>
        private const string DefaultProjectSetupFile = "ProjectSetup.xml";

        #endregion constant values

        #region public methods

        /// <summary>
        /// Gets the current station name. 
        /// The station name defines the location of configuration files.
        /// </summary>
        /// <returns>The idcode.</returns>
        public static string GetCurrentStationId()
        {
            Object productName = Resources.Load(ProductNameResource);
            var asset = productName as TextAsset;
            if (asset != null)
            {
                return SanitizeName(asset.text);
            }
            return "Undefined";
        }

        /// <summary>
        /// Gets the editor config path.
        /// </summary>
        /// <returns>The editor config path.</returns>
        public static string GetEditorConfigPath()
        {
            string stationID = GetCurrentStationId();
            Debug.Log("ProjectUtil.GetEditorConfigPath: stationId " + stationID);
            StationBuildSettings settings = LoadStationBuildSettings();
            Debug.Log("ProjectUtil.GetEditorConfigPath: settings " + settings);
            StationBuildSetting stationSettings = settings.GetSettingByID(stationID);
            Debug.Log("ProjectUtil.GetEditorConfigPath: stationSettings " + stationSettings);
            var configPath = new StringBuilder();
            if (!string.IsNullOrEmpty(settings.itsEditorConfigPath))
            {
                configPath.Append(settings.itsEditorConfigPath);
                configPath.Append("/");
            }
            if (!string.IsNullOrEmpty(stationSettings.ConfigPath))
            {
                configPath.Append(stationSettings.ConfigPath);
            }
            Debug.Log("ProjectUtil.GetEditorConfigPath: configPath.ToString() " + configPath.ToString());
            return configPath.ToString();
        }

        /// <summary>
        /// Gets the absolute editor config path.
        /// </summary>
        /// <returns>The absolute editor config path.</returns>
        public static string GetAbsoluteEditorConfigPath()
        {
            string configPath = GetEditorConfigPath();
            Debug.Log("ProjectUtil.GetAbsoluteEditorConfigPath: configPath " + configPath.ToString());
            Debug.Log("ProjectUtil.GetAbsoluteEditorConfigPath: Application.dataPath " + Application.dataPath);
            return Path.Combine(Application.dataPath, configPath);
        }

        /// <summary>
        /// Loads the station build settings.
        /// </summary>
        /// <returns>The station build settings.</returns>
        public static StationBuildSettings LoadStationBuildSettings()
        {
            return Resources.Load<StationBuildSettings>(StationSettingsResource);
        }

        /// <summary>
        /// Gets the current station build setting.
        /// </summary>
        /// <returns>The current station build setting.</returns>
        public static StationBuildSetting GetCurrentStationBuildSetting()
        {
            StationBuildSettings settings = LoadStationBuildSettings();
            return settings.GetSettingByID(GetCurrentStationId());
        }

        /// <summary>
        /// Sanitizes the name.
        /// </summary>
        /// <returns>The sanitized name.</returns>
        /// <param name="name">Name of the setting.</param>
        public static string SanitizeName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            return name.Replace(" ", "_").Replace("/", "-");
        }

        /// <summary>
        /// Gets the project setup configuration path.
        /// </summary>
        /// <returns>The project setup path.</returns>
        public static string GetProjectSetupPath()
        {
            return Path.Combine(GetAbsoluteEditorConfigPath(), DefaultProjectSetupFile);
        }

        #endregion public methods

    }
}
