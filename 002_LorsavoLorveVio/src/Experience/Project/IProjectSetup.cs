namespace Lorsavo.LorveVio.Experience.Project
{
    /// <summary>
    /// The setup of the running project build.
    /// </summary>
    public interface IProjectSetup
    {
        /// <summary>
        /// The sanitized name of the station this build is for.
        /// </summary>
        string GetCurrentStationID();
    }
}
