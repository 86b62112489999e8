namespace Lorsavo.LorveVio.Experience.Project
{
    /// <summary>
    /// The project and station this build runs as.
    /// </summary>
    public interface IProjectSetup
    {
        string GetCurrentStationID();
    }
}
