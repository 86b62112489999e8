using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.MultiStationBuilds
{
    /// <summary>
    /// Class containing settings for one station (target) build job.
    /// </summary>
    [System.Serializable]
    public class StationBuildSetting
    {
        /// <summary>
        /// The title of the current target / station.
        /// </summary>
        /// <description>Used for naming app templates (Android) or the
        /// application target.
        /// <strong>Set empty to use name field.  </strong></description>

        [SerializeField]
        private string itsTitle = string.Empty;

        /// <summary>
        /// Settable path for project setup and additional config
        /// </summary>
        [SerializeField]
        private string itsConfigPath;

        /// <summary>
        /// Tracking configuration typically found in LorveVioConfig
        /// </summary>
        [SerializeField]
        private string itsTrackingConfig;

        /// <summary>
        /// Name of the target as set in the organizer
        /// </summary>
        public string itsName = "unnamed";

        /// <summary>
        /// Bundle ID target specific due to requirement of apple TestFlight
        /// </summary>
        public string itsBundleID = "bundle";

        /// <summary>
        /// Version number for upload (starts at "1.0.0")
        /// </summary>
        public string itsVersion = "0.0.0";

        /// <summary>
        /// Define statements e.g. for target-dependent script compilation
        /// Must be a semicolon separated list
        /// </summary>
        public string itsDefines = string.Empty;

        /// <summary>
        /// The scenes to be loaded when building. if empty, first scene will be loaded, plus project setup
        /// </summary>
        public List<string> itsListScenes = new List<string>();

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                if (string.IsNullOrEmpty(this.itsTitle))
                {
                    return itsName;
                }
                return this.itsTitle;
            }
            set { this.itsTitle = value; }
        }

        /// <summary>
        /// Gets the path to the config directory.
        /// </summary>
        /// <value>The path to the config directory.</value>
        public string ConfigPath
        {
            get
            {
                if (string.IsNullOrEmpty(itsConfigPath))
                {
                    return itsName;
                }
                return this.itsConfigPath;
            }
            set { this.itsConfigPath = value; }
        }

        /// <summary>
        /// Gets the tracking config.
        /// </summary>
        /// <value>The tracking config.</value>
        public string TrackingConfig
        {
            get
            {
                if (string.IsNullOrEmpty(this.itsTrackingConfig))
                {
                    return null;
                }
                return this.itsTrackingConfig;
            }
            set { this.itsTrackingConfig = value; }
        }
    }
}
