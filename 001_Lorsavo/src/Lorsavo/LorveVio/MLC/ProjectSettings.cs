/*
 * Holds per-project settings. The ids and the service location are read-only; the version and
 * update values can be changed. Load reads the JSON text resource from the repository and parses
 * it with JsonUtility, which fills the private serialized fields by name. If loading or parsing
 * fails, the promise recovers with fixed defaults instead of rejecting.
 */
using System;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    [Serializable]
    public class ProjectSettings
    {
        public const string ResourceId = "project-settings.json";

        [SerializeField]
        private int customerId;

        [SerializeField]
        private int experienceId;

        [SerializeField]
        private string serviceLocation;

        [SerializeField]
        private string appVersion;

        [SerializeField]
        private string contentVersion;

        [SerializeField]
        private bool enableAppUpdate;

        public int CustomerId
        {
            get
            {
                return customerId;
            }
        }

        public int ExperienceId
        {
            get
            {
                return experienceId;
            }
        }

        public string ServiceLocation
        {
            get
            {
                return serviceLocation;
            }
        }

        public string AppVersion
        {
            get
            {
                return appVersion;
            }
            set
            {
                appVersion = value;
            }
        }

        public string ContentVersion
        {
            get
            {
                return contentVersion;
            }
            set
            {
                contentVersion = value;
            }
        }

        public bool EnableAppUpdate
        {
            get
            {
                return enableAppUpdate;
            }
            set
            {
                enableAppUpdate = value;
            }
        }

        public static IPromise<ProjectSettings> Load(Core.Repository.IRepository repository)
        {
            return repository.LoadText(ResourceId, false, true)
                .Then(projectSettingsJson =>
                    {
                        // Keys match field names, so {"experienceId": 5} sets experienceId to 5.
                        // Missing keys keep the type defaults, so an absent enableAppUpdate
                        // becomes false, unlike the fallback below.
                        try
                        {
                            return JsonUtility.FromJson<ProjectSettings>(projectSettingsJson);
                        }
                        catch (ArgumentException e)
                        {
                            // A parse error rejects, so the fallback below applies.
                            throw new PromiseRejectException(e);
                        }
                    }
                )
                .Recover(error =>
                    {
                        // The fallback uses zero ids, a local service address and app updates
                        // enabled.
                        return new ProjectSettings
                        {
                            customerId = 0,
                            experienceId = 0,

                            appVersion = "0.0.0",
                            contentVersion = "0",
                            serviceLocation = "http://127.0.0.1:3000",
                            enableAppUpdate = true
                        };
                    }
                );
        }
    }
}
