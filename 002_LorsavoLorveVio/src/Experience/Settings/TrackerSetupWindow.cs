/*
 * Lets the user pick a tracker configuration from the tracking XML, or a fake tracker, and drive
 * the running tracker. From this panel the user can start, stop or pause tracking and the camera,
 * toggle extended tracking, capture or step through snapshots, and open the dataset or
 * configuration editors. Awake injects dependencies. OnEnable wires button listeners and starts a
 * coroutine that fills the combo box and only then subscribes to its selection; OnDisable undoes
 * both. Every action that changes tracker state ends with RefreshUserInterface, which rereads the
 * tracker status and the tracker wrapped by the injected MetaTracker to set labels and enable
 * buttons.
 */
using System.Collections;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using Lorsavo.LorveVio.Experience.Tracker;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Settings
{
	public class TrackerSetupWindow : WindowBehaviour
	{
		/// <summary>
		/// Appended right after the XML entries, so its combo index equals Trackers.Count; any
		/// index at or beyond that count is handled as the fake tracker.
		/// </summary>
		private const string FakeTrackerName = "Fake Tracker";
		/// <summary>
		/// Added after the fake entry, at index Trackers.Count + 1, so selecting it also takes the
		/// fake-tracker path in HandleConfigurationChanged.
		/// </summary>
		private const string TrackerNotInXmlName = "Tracker not in XML Configuration";

		[SerializeField]
		private Kender.uGUI.ComboBox trackerConfigsComboBox;
		[SerializeField]
		private Button activeConfigButton;
		[SerializeField]
		private Button datasetButton;
		[SerializeField]
		private Button configButton;
		[SerializeField]
		private Button captureSnapshotButton;
		[SerializeField]
		private Button showNextSnapshotButton;
		[SerializeField]
		private Text pausePlayTrackingButtonText;
		[SerializeField]
		private Button instantTrackingButton;
		[SerializeField]
		private Button extendedTrackingButton;
		[SerializeField]
		private Text extendedTrackingButtonText;
		[SerializeField]
		private Text trackerButtonText;
		[SerializeField]
		private Text cameraButtonText;

		[SerializeField]
		private TrackableDatasetWindow datasetWindow;
		[SerializeField]
		private TrackingConfigWindow configWindow;

		[Inject]
		protected TrackerManager trackerManager;
		/// <summary>
		/// Taken from trackerManager in Awake; used to write the XML when the active configuration
		/// is saved.
		/// </summary>
		private TrackerDatasetAccess trackerDatasetAccess;
		[Inject]
		protected IUnityProvider unityProvider;
		/// <summary>
		/// Cast to MetaTracker wherever the code needs to know whether the tracker it wraps is a
		/// FakeTracker or a VuforiaTracker.
		/// </summary>
		[Inject]
		protected ITracker currentTracker;

		private void Awake()
		{
			base.Awake ();
			// Fills the [Inject] fields, which the next line already reads.
			IoCContainer.Instance.BuildUp (this);
			this.trackerDatasetAccess = this.trackerManager.TrackerDatasetAccess;
		}

		private void OnEnable()
		{
			// Filling runs in a coroutine because it first waits for the combo box to become
			// active and enabled.
			this.StartCoroutine (InitializeComboBoxAsync ());
			this.datasetButton.onClick.AddListener (HandleDatasetButton);
			this.configButton.onClick.AddListener (HandleConfigButton);
			this.instantTrackingButton.onClick.AddListener(HandleInstantTrackingButton);
			RefreshUserInterface ();
		}
		private void OnDisable()
		{
			trackerConfigsComboBox.OnItemSelected -= HandleConfigurationChanged;
			this.datasetButton.onClick.RemoveListener (HandleDatasetButton);
			this.configButton.onClick.RemoveListener (HandleConfigButton);
			this.instantTrackingButton.onClick.RemoveListener(HandleInstantTrackingButton);
		}

		/// <summary>
		/// Waits frame by frame, then lists the XML tracker names trimmed to 48 characters,
		/// followed by the fake entry. The selection handler is subscribed only after SelectItem,
		/// so this initial selection cannot reach HandleConfigurationChanged and reinitialize the
		/// tracker.
		/// </summary>
		private IEnumerator InitializeComboBoxAsync()
		{
			while(!trackerConfigsComboBox.isActiveAndEnabled)
			{
				yield return null;
			}

			var trackingConfig = trackerManager.TrackingConfigXml;
			trackerConfigsComboBox.ClearItems();
			var items = trackingConfig.Trackers.ConvertAll(t => t.Name.TrimToLength(48));
			trackerConfigsComboBox.AddItems(items.ToArray());
			trackerConfigsComboBox.AddItems(FakeTrackerName);
			int selectedIndex = 0;
			// A match on the current name selects that entry; with no match the index stays 0.
			// Example: trackers [A, B] with current B gives index 1.
			if (trackerManager.CurrentTrackerName != null)
			{
				for (int i = 0; i < trackingConfig.Trackers.Count; i++)
				{
					var name = trackingConfig.Trackers [i].Name;
					if (name == trackerManager.CurrentTrackerName)
					{
						selectedIndex = i;
					}
				}
			}
			else
			{
				// With no current name the last item is selected. Example: with XML trackers A and
				// B, a real tracker gets index 3, the "not in XML" entry; a fake tracker gets
				// index 2, the fake entry.
				bool isFake = currentTracker is MetaTracker && (currentTracker as MetaTracker).CurrentTracker is FakeTracker;
				if(!isFake){
					trackerConfigsComboBox.AddItems(TrackerNotInXmlName);
				}
				selectedIndex = trackerConfigsComboBox.Items.Length - 1;
			}

			trackerConfigsComboBox.SelectItem(selectedIndex);
			trackerConfigsComboBox.OnItemSelected += HandleConfigurationChanged;
		}

		public void HandleConfigurationChanged(int index)
		{
			// Indices 0 to Count-1 map directly onto Trackers because XML names were added first;
			// any higher index starts a fake tracker with no XML.
			bool isFakeTracker = index >= trackerManager.TrackingConfigXml.Trackers.Count;
			if (isFakeTracker)
			{
				trackerManager.InitializeTracker (TrackerType.Fake, null, true);
			}
			else
			{
				var trackerXml = trackerManager.TrackingConfigXml.Trackers [index];
				trackerManager.InitializeTracker (trackerXml, true);
			}
			RefreshUserInterface ();
		}

		/// <summary>
		/// Acts only when the wrapped tracker is a VuforiaTracker; in every other case it returns
		/// without refreshing.
		/// </summary>
		public void ToggleStartStopExtendedTracking()
		{
			var metaTracker = currentTracker as MetaTracker;
			if (metaTracker == null)
			{
				return;
			}

			var vuforiaTracker = metaTracker.CurrentTracker as VuforiaTracker;
			if (vuforiaTracker == null)
			{
				return;
			}

			if (vuforiaTracker.IsExtendedTracking)
			{
				vuforiaTracker.StopExtendedTracking ();
			}
			else
			{
				vuforiaTracker.StartExtendedTracking ();
			}

			RefreshUserInterface ();
		}

		/// <summary>
		/// Any status other than Tracking starts the tracker. The camera toggle calls the same
		/// StopTracking with true; this one passes false.
		/// </summary>
		public void ToggleStartStopTracker()
		{
			if (this.currentTracker.TrackerStatus != TrackerStatus.Tracking)
			{
				this.currentTracker.StartTracking ();
			}
			else
			{
				this.currentTracker.StopTracking (false);
			}
			RefreshUserInterface ();
		}

		/// <summary>
		/// The camera counts as running in either Tracking or CameraRunning, so pressing it while
		/// tracking stops with true.
		/// </summary>
		public void ToggleStartStopCamera()
		{
			if (this.currentTracker.TrackerStatus != TrackerStatus.Tracking 
				&& this.currentTracker.TrackerStatus != TrackerStatus.CameraRunning)
			{
				this.currentTracker.StartTracking ();
			}
			else
			{
				this.currentTracker.StopTracking (true);
			}
			RefreshUserInterface ();
		}

		/// <summary>
		/// Updates its own label instead of calling RefreshUserInterface; the label is optional,
		/// hence the null checks.
		/// </summary>
		public void TogglePlayPauseTracker()
		{
			if (this.currentTracker.TrackerStatus == TrackerStatus.Paused)
			{
				this.currentTracker.StartTracking ();
				if (this.pausePlayTrackingButtonText != null)
				{
					this.pausePlayTrackingButtonText.text = "Pause";
				}
			}
			else
			{
				this.currentTracker.PauseTracking ();
				if (this.pausePlayTrackingButtonText != null)
				{
					this.pausePlayTrackingButtonText.text = "Play";
				}
			}
		}

		public void DeinitializeTracker()
		{
			this.currentTracker.Deinitialize ();
		}

		public void CaptureSnapshot()
		{
			this.trackerManager.CaptureSnapshot ();
		}

		public void ShowNextSnapshot()
		{
			var metaTracker = currentTracker as MetaTracker;
			if (metaTracker == null)
			{
				return;
			}

			var fakeTracker = metaTracker.CurrentTracker as FakeTracker;
			if (fakeTracker != null)
			{
				fakeTracker.ShowNextSnapshot ();
			}
		}

		/// <summary>
		/// Stores the combo index as ActiveTracker and saves, but only for XML entries; the fake
		/// and "not in XML" entries are ignored.
		/// </summary>
		public void SaveAsActiveConfiguration()
		{
			var isFakeTracker = trackerConfigsComboBox.SelectedIndex >= trackerManager.TrackingConfigXml.Trackers.Count;
			if (!isFakeTracker)
			{
				var trackingConfigXml = trackerManager.TrackingConfigXml;
				trackingConfigXml.ActiveTracker = trackerConfigsComboBox.SelectedIndex;
				trackerDatasetAccess.SaveConfigurationXml (trackingConfigXml);
			}
		}

		/// <summary>
		/// Closes this window before opening the dataset window.
		/// </summary>
		private void HandleDatasetButton()
		{
			CloseWindow ();
			this.datasetWindow.OpenWindow ();
		}

		private void HandleConfigButton()
		{
			CloseWindow ();
			this.configWindow.OpenWindow ();
		}

		private void HandleInstantTrackingButton()
		{
			currentTracker.StartInstantTracking();
		}

		/// <summary>
		/// The tracker label follows Tracking only, while the camera label follows Tracking or
		/// CameraRunning. Active-config and capture buttons need a real, non-fake wrapped tracker;
		/// next-snapshot works only with the fake one.
		/// </summary>
		private void RefreshUserInterface()
		{
			if (this.currentTracker.TrackerStatus == TrackerStatus.Tracking)
			{
				this.trackerButtonText.text = "Stop tracker";
			}
			else
			{
				this.trackerButtonText.text = "Start tracker";
			}
			if (this.currentTracker.TrackerStatus == TrackerStatus.Tracking 
				|| this.currentTracker.TrackerStatus == TrackerStatus.CameraRunning)
			{
				this.cameraButtonText.text = "Stop camera";
			}
			else
			{
				this.cameraButtonText.text = "Start camera";
			}

			var metaTracker = currentTracker as MetaTracker;
			bool isFakeTracker = metaTracker.CurrentTracker is FakeTracker;
			this.activeConfigButton.interactable = metaTracker.CurrentTracker != null && !isFakeTracker;
			this.captureSnapshotButton.interactable = metaTracker.CurrentTracker != null && !isFakeTracker;
			this.datasetButton.interactable = true;
			this.configButton.interactable = true;
			this.showNextSnapshotButton.interactable = isFakeTracker;

			// The instant tracking button is optional in the scene.
			if (this.instantTrackingButton != null)
			{
				this.instantTrackingButton.interactable = this.currentTracker.CanInstantTracking;
			}

			// Extended tracking is offered only for Vuforia; in every other case the label resets
			// to "Start".
			var vuforiaTracker = metaTracker.CurrentTracker as VuforiaTracker;
			if (vuforiaTracker != null)
			{
				this.extendedTrackingButton.interactable = true;
				if (vuforiaTracker.IsExtendedTracking)
				{
					this.extendedTrackingButtonText.text = "Stop\nextended tracking";
				}
				else
				{
					this.extendedTrackingButtonText.text = "Start\nextended tracking";
				}
			}
			else
			{
				this.extendedTrackingButton.interactable = false;
				this.extendedTrackingButtonText.text = "Start\nextended tracking";
			}
		}
	}
}
