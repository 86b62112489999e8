/*
 * Checks a remote WebDAV location for changed content at startup and runs a question, progress and
 * completion UI around downloading it. Start builds a WebDAVSync from the injected project setup,
 * which must be a ProjectSetup, subscribes to its events and starts a check. Sync callbacks only
 * queue work on a Dispatcher that Update drains, so UI changes and SyncCheckDoneEvent happen in
 * Unity's update loop. The flow runs: a check finds changes, the user answers Yes, SyncAsync
 * downloads, ApplyUpdate runs and the completion panel offers a restart.
 */
using System;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Networking;
using Lorsavo.LorveVio.Core.Threading;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Experience.Project;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.OnlineSynchronization
{
    public class OnlineSync : Module
    {
        [SerializeField] private Button buttonQuestionYes;

        [SerializeField] private Button buttonQuestionNo;

        [SerializeField] private Button buttonQuestionRestart;

        [SerializeField] private Slider sliderProgressBar;

        [SerializeField] private Text textQuestion;

        [SerializeField] private Text textProgress;

        [SerializeField] private Transform transformQuestion;

        [SerializeField] private Transform transformProgress;

        [SerializeField] private Transform transformComplete;

        [SerializeField] private Transform transformBackWindow;

        [Inject] protected IProjectSetup iProjectSetup;

        /// <summary>
        /// GetRemotePath always inserts "/" between this base and the project name.
        /// </summary>
        [SerializeField] private string SyncBaseUri = "http://contentconfig.example/core/";

        private WebDAVSync sync;

        private readonly Dispatcher dispatcher = new Dispatcher();

        /// <summary>
        /// Raised after every finished check, whether or not changes were found.
        /// </summary>
        public event EventHandler SyncCheckDoneEvent;

        public override void ModuleAwake()
        {
            transformQuestion.gameObject.SetActive(false);
            transformProgress.gameObject.SetActive(false);
            transformComplete.gameObject.SetActive(false);
            transformBackWindow.gameObject.SetActive(false);
        }

        private void Start()
        {
            // Throws InvalidCastException if the injected setup is not a ProjectSetup.
            sync = new WebDAVSync(GetRemotePath(), ((ProjectSetup)iProjectSetup).WritableRepositoryPath);

            sync.CheckFinishedEvent += HandleCheckFinishedEvent;
            sync.SyncDownloadFailedEvent += HandleSyncFailedEvent;
            sync.SyncDownloadFinishedEvent += HandleSyncFinishedEvent;

            // Starting the check before the buttons are wired is harmless, because its result only
            // reaches the UI through the dispatcher in a later Update.
            sync.CheckAsync();

            buttonQuestionNo.onClick.AddListener(HandleButtonQuestionNo);
            buttonQuestionYes.onClick.AddListener(HandleButtonQuestionYes);
            buttonQuestionRestart.onClick.AddListener(HandleButtonRestart);
        }

        private void Update()
        {
            // Runs the queued sync callbacks before the progress display is refreshed.
            dispatcher.ExecuteQueue();

            if (sync != null)
            {
                if (sync.Active)
                {
                    sliderProgressBar.value = sync.ProgressBytesPercent;
                    textProgress.text = string.Format("{0} of {1}\n{2} of {3} Files\n{4}/s", FileUtils.BytesToHumanReadable(sync.ProgressBytes, "0.0"), FileUtils.BytesToHumanReadable(sync.BytesToDownload, "0.0"), sync.FinishedFiles, sync.ChangedFileCount, FileUtils.BytesToHumanReadable(sync.Throughput, "0.0"));
                }
                else
                {
                    sliderProgressBar.value = 0;
                    textProgress.text = string.Empty;
                }
            }
            else
            {
                sliderProgressBar.value = 0;
                textProgress.text = string.Empty;
            }
        }

        private void OnApplicationQuit()
        {
            if (sync != null)
            {
                sync.Stop();
            }
        }

        public WebDAVSync GetSyncObject()
        {
            return sync;
        }

        /// <summary>
        /// sync is created in Start, so Refresh and the BasePath setter need Start to have run
        /// first.
        /// </summary>
        public void Refresh()
        {
            sync.CheckAsync();
        }

        public string BasePath
        {
            get { return SyncBaseUri; }
            set
            {
                SyncBaseUri = value;
                sync.BaseUri = GetRemotePath();
            }
        }

        public Uri GetRemotePath()
        {
            var project = (ProjectSetup)iProjectSetup;
            // For project P and station 7, this yields base + "/P/7/".
            return new Uri(SyncBaseUri + "/" + project.GetCurrentProjectName() + "/" + project.GetCurrentStationID() + "/");
        }

        public string GetRelativeRemotePath()
        {
            var project = (ProjectSetup)iProjectSetup;
            return project.GetCurrentProjectName() + "/" + project.GetCurrentStationID();
        }

        /// <summary>
        /// Declining only hides the dialog. A later Refresh can ask again.
        /// </summary>
        private void HandleButtonQuestionNo()
        {
            transformQuestion.gameObject.SetActive(false);
            transformBackWindow.gameObject.SetActive(false);
        }

        /// <summary>
        /// The backdrop stays visible behind the progress panel.
        /// </summary>
        private void HandleButtonQuestionYes()
        {
            transformQuestion.gameObject.SetActive(false);
            transformProgress.gameObject.SetActive(true);

            sync.SyncAsync();
        }

        private void HandleCheckFinishedEvent(object sender, EventArgs e)
        {
            dispatcher.Dispatch(() =>
            {
                var s = (WebDAVSync)sender;
                if (s.ChangedFileCount > 0)
                {
                    transformBackWindow.gameObject.SetActive(true);
                    transformQuestion.gameObject.SetActive(true);
                    Debug.LogWarning("Needs update: changed=" + s.ChangedFileCount);
                }
                OnSyncCheckDone();
            });
        }

        /// <summary>
        /// Failure only logs and closes the panels. The user gets no message.
        /// </summary>
        private void HandleSyncFailedEvent(object sender, EventArgs e)
        {
            dispatcher.Dispatch(() =>
            {
                Debug.LogError("Failed SYNC");

                transformProgress.gameObject.SetActive(false);
                transformBackWindow.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// ApplyUpdate runs in the update loop. The backdrop stays on behind the completion panel
        /// and its restart button.
        /// </summary>
        private void HandleSyncFinishedEvent(object sender, EventArgs e)
        {
            dispatcher.Dispatch(() =>
            {
                Debug.LogWarning("SYNC OK");
                sync.ApplyUpdate();

                transformProgress.gameObject.SetActive(false);
                transformComplete.gameObject.SetActive(true);
            });
        }

        private void HandleButtonRestart()
        {
            // Application.Quit is ignored in the Editor, and the app does not relaunch itself.
            Application.Quit();
        }

        private void OnSyncCheckDone()
        {
            // Copies the handler to a local variable, so an unsubscribe between the null check and
            // the call cannot cause a null call.
            var handler = SyncCheckDoneEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
