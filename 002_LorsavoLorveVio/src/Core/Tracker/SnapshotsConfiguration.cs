namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// Defines the configuration of the <see cref="SnapshotReader"/> and <see cref="SnapshotWriter"/>
    /// </summary>
    public class SnapshotsConfiguration
    {
        /// <summary>
        /// The configuration file, contains snapshot infos.
        /// </summary>
        public string ConfigurationFile { get; set; }

        public SnapshotsConfiguration Clone()
        {
            return this.MemberwiseClone() as SnapshotsConfiguration;
        }
    }
}
