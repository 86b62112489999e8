using Lorsavo.LorveVio.Experience.MultiStationBuilds;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Project
{
    /// <summary>
    /// The project setup of the running build: its name (the product name), its station (from the
    /// "productname" resource) and the root of the writable repository that content is synced into.
    /// </summary>
    public class ProjectSetup : IProjectSetup
    {
        public ProjectSetup(string writableRepositoryPath)
        {
            WritableRepositoryPath = writableRepositoryPath;
        }

        public string WritableRepositoryPath { get; private set; }

        public string GetCurrentProjectName()
        {
            return Application.productName;
        }

        public string GetCurrentStationID()
        {
            return ProjectUtil.GetCurrentStationId();
        }
    }
}
