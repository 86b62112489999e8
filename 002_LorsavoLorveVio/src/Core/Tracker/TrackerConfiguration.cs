/*
 * Holds the settings passed to ITracker.Initialize: a tracker configuration file, near and far
 * plane values, and per-target settings keyed by string.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Tracker
{
    public class TrackerConfiguration
    {
            /// <summary>
            /// The configuration file of the tracker.
            /// </summary>
            public string ConfigurationFile { get; set; }

            public float NearPlane { get; set; }

            public float FarPlane { get; set; }

            public Dictionary<string, TargetConfiguration> TargetConfiguration { get; set;  }
    }
}
