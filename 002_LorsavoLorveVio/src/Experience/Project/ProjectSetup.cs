using Lorsavo.LorveVio.Experience.MultiStationBuilds;

namespace Lorsavo.LorveVio.Experience.Project
{
    /// <summary>
    /// The setup of the running project build, read from its station build settings.
    /// </summary>
    public class ProjectSetup : IProjectSetup
    {
        public string GetCurrentStationID()
        {
            return ProjectUtil.GetCurrentStationId();
        }
    }
}
