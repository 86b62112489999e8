/*
 * Keeps the content of the writable repository in step with the content server, a WebDAV folder
 * that holds one folder per release channel. CheckForUpdate reads the server's project settings
 * on a worker thread and compares their content version with the loaded one; when they differ,
 * the channel folder is mirrored into the writable repository with WebDAVSync and applied on the
 * main thread, and the new version is taken over. An update found but not done is marked pending,
 * also across starts, until one succeeds; IsContentUpdateNecessary reports that mark (so a server
 * that is down then leaves it set). ContentSynchronizedEvent follows every check, whatever its
 * outcome.
 */
using System;
using System.Net;
using System.Threading;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Networking;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.Project;
using Lorsavo.LorveVio.MLC.Authorization;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class DeploymentServiceBehaviour : MonoBehaviourWithLogger
    {
        private const string UpdatePendingKey = "content.update-pending";

        /// <summary>
        /// The WebDAV folder that holds the release channel folders.
        /// </summary>
        [SerializeField]
        private string contentServerUri;

        [SerializeField]
        private GameObject contentErrorScreen;

        [Inject]
        protected ILorveVioSetup lorveVioSetup;

        [Inject]
        protected AuthenticationService authService;

        [Inject]
        protected IProjectSetup projectSetup;

        [Inject]
        protected IUnityProvider unityProvider;

        public event EventHandler ContentSynchronizedEvent;

        public bool IsContentUpdateNecessary
        {
            get { return PlayerPrefs.GetInt(UpdatePendingKey, 0) == 1; }
        }

        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
        }

        public void CheckForUpdate()
        {
            var channelUri = new Uri(contentServerUri.TrimEnd('/') + "/" + authService.ReleaseChannel + "/");
            var sync = new WebDAVSync(channelUri, ((ProjectSetup)projectSetup).WritableRepositoryPath);
            var localVersion = lorveVioSetup.ProjectSettings.ContentVersion;
            Log.Info("Check for content update: " + channelUri);

            new Thread(() =>
            {
                string serverVersion = null;
                bool downloaded = false;
                try
                {
                    using (var client = new WebClient())
                    {
                        var json = client.DownloadString(new Uri(channelUri, ProjectSettings.ResourceId));
                        serverVersion = JsonUtility.FromJson<ProjectSettings>(json).ContentVersion;
                    }
                    if (serverVersion != localVersion)
                    {
                        downloaded = sync.Sync();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Content server: " + e.Message);
                }
                unityProvider.Dispatcher.Dispatch(() => FinishCheck(sync, serverVersion, downloaded));
            }).Start();
        }

        public void ShowContentErrorScreen()
        {
            Log.Error("The content must be updated, but the update could not be done");
            contentErrorScreen.SetActive(true);
        }

        private void FinishCheck(WebDAVSync sync, string serverVersion, bool downloaded)
        {
            var settings = lorveVioSetup.ProjectSettings;
            if (serverVersion != null && serverVersion != settings.ContentVersion)
            {
                if (downloaded)
                {
                    sync.ApplyUpdate();
                    Log.InfoFormat("Content updated from version {0} to {1}", settings.ContentVersion, serverVersion);
                    settings.ContentVersion = serverVersion;
                    SetUpdatePending(false);
                }
                else
                {
                    SetUpdatePending(true);
                }
            }
            else if (serverVersion != null)
            {
                Log.Info("Content is up to date: version " + serverVersion);
            }

            var handler = ContentSynchronizedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void SetUpdatePending(bool pending)
        {
            PlayerPrefs.SetInt(UpdatePendingKey, pending ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
