using Lorsavo.LorveVio.Core.BasicTypes;

namespace Lorsavo.LorveVio.Core.Tracker
{
    public class TargetConfiguration
    {
        /// <summary>
        /// Initial Pose of the target, typically taken from a recent snapshot reference.
        /// </summary>
        public PosRotScale ReferencePose { get; set; }

        /// <summary>
        /// Unique target identifier, e.g. <value>front</value> or <value>head</value> or <value>chair01</value>, ...
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// optimize camera drifting, default value should be false, for HoloLens it seems to work better without this setting.
        /// </summary>
        public bool ExtendedTracking { get; set; }
    }
}
