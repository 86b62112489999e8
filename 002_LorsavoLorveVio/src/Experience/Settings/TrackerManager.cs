/*
 * Picks, builds and swaps the tracking backend for a scene, at startup or on request. On Awake it
 * injects its dependencies and lets the station-build setting override the config path. It then
 * loads a tracking configuration, either from an XML file in the repository or from inspector
 * data. The loaded configuration is wrapped in a TrackerDatasetAccess, and its active tracker
 * entry becomes a fake or Vuforia tracker. Creation runs as a coroutine that tears down the
 * previous tracker, waits a frame, installs the new one on the shared MetaTracker and then raises
 * TrackerInitializedEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using Lorsavo.LorveVio.Experience.MultiStationBuilds;
using Lorsavo.LorveVio.Experience.Tracker;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Settings
{
	public class TrackerManager : MonoBehaviourWithLogger
	{
		[SerializeField] GameObject arCamera;
		[SerializeField] string trackingConfigFile;

		[SerializeField] bool isLoadOnAwake = true;
		[SerializeField] TrackingConfigEditor trackingConfigEditor;

		/// <summary>
		/// Clip planes used only when a Vuforia tracker is built; SetTracker compares against them
		/// to decide whether a rebuild is needed.
		/// </summary>
		private float nearPlane = .1f;
		private float farPlane = 1000f;

		/// <summary>
		/// Raised once the coroutine has installed a tracker, one frame or more after the
		/// InitializeTracker call, and also when SetTracker finds nothing to change.
		/// </summary>
		public event EventHandler<EventArgs> TrackerInitializedEvent;

		public string CurrentTrackerName { get; private set; }

		private TrackerDatasetAccess trackerDatasetAccess;
		/// <summary>
		/// Null until a configuration has been loaded; the overloads taking a TrackerXml or a
		/// config file, and LoadAlignment, read through it.
		/// </summary>
		public TrackerDatasetAccess TrackerDatasetAccess
		{
			get
			{
				return trackerDatasetAccess;
			}
		}

		public TrackingConfigXml TrackingConfigXml
		{
			get
			{
				return trackerDatasetAccess.TrackingConfigXml;
			}
		}

		[Inject]
		protected ITracker metaTracker;

		[Inject(Name = "non-localized")]
		protected Lorsavo.LorveVio.Core.Repository.IRepository repository;

		[Inject]
		protected IUnityProvider unityProvider;

		[Inject]
		protected SnapshotReader snapshotReader;

		private MatchMaker matchMaker;
		private TrackerXml currentTrackerXml;
		private SnapshotWriter snapshotWriter;

		public void InitializeTracker(bool startTracking = true)
		{
			LoadTrackingConfiguration(startTracking);
		}

		public void InitializeTracker(string configFile, bool startTracking = true)
		{
			this.trackingConfigFile = configFile;
			LoadTrackingConfiguration(startTracking);
		}

		/// <summary>
		/// The fake branch needs at least one trackable object, because its first entry's Dataset
		/// is used as the config file; other types get config and alignment from the dataset
		/// access.
		/// </summary>
		public void InitializeTracker(TrackerXml tracker, bool startTracking = true)
		{
			if (tracker.TrackerType == TrackerType.Fake)
			{
				InitializeTracker(TrackerType.Fake, tracker.TrackableObjects[0].Dataset, startTracking);
			}
			else
			{
				AlignmentConfigXml alignmentConfig;
				var configFile = trackerDatasetAccess.GetTrackerConfiguration(tracker, out alignmentConfig);
				InitializeTrackerInternal(tracker.TrackerType, configFile, alignmentConfig, startTracking);
			}

			// Name and XML are stored right away, while the tracker itself is only built later by
			// the coroutine.
			this.CurrentTrackerName = tracker.Name;
			currentTrackerXml = tracker;
		}

		/// <summary>
		/// Clears the current tracker identity, so a later SetTracker with any name always
		/// rebuilds.
		/// </summary>
		public void InitializeTracker(TrackerType trackerType, string configFile, bool startTracking = true)
		{
			CurrentTrackerName = null;
			currentTrackerXml = null;

			// A null config file skips the alignment lookup, and LoadAlignment then leaves the
			// target map empty.
			AlignmentConfigXml alignmentConfig = null;
			if (configFile != null)
			{
				alignmentConfig = trackerDatasetAccess.GetAlignmentConfigXmlForDataset(configFile);
			}

			InitializeTrackerInternal(trackerType, configFile, alignmentConfig, startTracking);
		}

		public void SetTracker(string trackerName, float nearPlane, float farPlane)
		{
			// Floats are compared exactly; a call repeating the current name and planes just
			// re-raises the event without rebuilding.
			if (currentTrackerXml != null && currentTrackerXml.Name == trackerName && this.nearPlane == nearPlane && this.farPlane == farPlane)
			{
				OnTrackerInitialized();
				return;
			}

			SetNearFarPlanes(nearPlane, farPlane);
			var tracker = trackerDatasetAccess.GetTrackerXml(trackerName);
			// A tracker chosen this way is built but not started; the caller has to start tracking
			// itself.
			InitializeTracker(tracker, startTracking: false);
		}

		public void CaptureSnapshot()
		{
			snapshotWriter.CaptureSnapshot(MetaTracker.CurrentTracker);
		}

		public void SetNearFarPlanes(float nearPlane, float farPlane)
		{
			this.nearPlane = nearPlane;
			this.farPlane = farPlane;
		}

		private void Awake()
		{
			// Must run first: it fills the [Inject] fields that every later step, and the loading
			// code, relies on.
			IoCContainer.Instance.BuildUp(this);

			// The MetaTracker property returns null for any other implementation, so tracker calls
			// would fail after this message.
			if (!(metaTracker is MetaTracker))
			{
				Log.Error("The current tracker is not of type 'MetaTracker', check your project setup.");
			}

			// MatchMaker is optional; the manager only registers itself when the container can
			// provide one.
			if (IoCContainer.Instance.CanResolve<MatchMaker>())
			{
				matchMaker = IoCContainer.Instance.Resolve<MatchMaker>();
				matchMaker.Register(this);
			}

			if (IoCContainer.Instance.CanResolve<SnapshotWriter>())
			{
				snapshotWriter = IoCContainer.Instance.Resolve<SnapshotWriter>();
			}
			else
			{
				Log.Error("Could not resolve SnapShotWriter");
			}

			//Let the current StationBuildSetting override the trackingConfigFile
			var stationBuild = ProjectUtil.GetCurrentStationBuildSetting();
			// A station-build path replaces the serialized one before loading, so it wins whenever
			// it is not null.
			if (stationBuild.TrackingConfig != null)
			{
				Log.Info("Use tracking-config from the station-build settings: " + stationBuild.TrackingConfig);
				trackingConfigFile = stationBuild.TrackingConfig;
			}

			if (isLoadOnAwake)
			{
				LoadTrackingConfiguration();
			}
		}

		private void OnDestroy()
		{
			DeinitializeTracker();
		}

		/// <summary>
		/// A non-empty file path loads XML from the repository; otherwise the configuration is
		/// built from the inspector's TrackingConfigEditor.
		/// </summary>
		private void LoadTrackingConfiguration(bool startTracking = true)
		{
			if (!string.IsNullOrEmpty(trackingConfigFile))
			{
				LoadConfigurationFromXml(trackingConfigFile, startTracking);
			}
			else
			{
				LoadConfigurationFromGameObject("tracking/TrackingConfig_generated.xml", this.trackingConfigEditor, startTracking);
			}
		}

		private void LoadConfigurationFromXml(string configFile, bool startTracking)
		{
			Log.Info("Load tracking configuration: " + this.trackingConfigFile);
			var m_Config = repository.LoadText(this.trackingConfigFile);
			// Repository text loading is asynchronous, so deserialization and tracker creation
			// happen in the resolved callback, and failures are only logged.
			m_Config.OnResolved(configString =>
			{
				var trackingConfigXml = XmlUtils.DeserializeFromString<TrackingConfigXml>(configString);
				LoadConfigurationInternal(configFile, trackingConfigXml, startTracking);
			});

			m_Config.Catch(exception =>
			{
				Log.Error("Error reading the tracking-configuration: " + this.trackingConfigFile, exception);
			});
		}

		/// <summary>
		/// The fixed path given here only labels the generated configuration; no file is read.
		/// </summary>
		private void LoadConfigurationFromGameObject(string configFile, TrackingConfigEditor trackingConfigEditor, bool startTracking)
		{
			var trackingConfigXml = CreateTrackingConfigXml(trackingConfigEditor);
			trackerDatasetAccess = new TrackerDatasetAccess(configFile, trackingConfigXml, this.repository);
			LoadConfigurationInternal(configFile, trackingConfigXml, startTracking);
		}

		private void LoadConfigurationInternal(string configFile, TrackingConfigXml trackingConfigXml, bool startTracking)
		{
			Log.Info("LoadConfigurationInternal: " + trackingConfigXml);
			trackerDatasetAccess = new TrackerDatasetAccess(configFile, trackingConfigXml, this.repository);

			// In the editor with the fake option set, a fake tracker with no config file is used
			// and the configuration's active tracker is ignored.
			if (Application.isEditor && this.trackingConfigEditor.useFakeTrackerInEditor)
			{
				InitializeTracker(TrackerType.Fake, null, startTracking);
				return;
			}

			// An out-of-range index, such as -1 or an index equal to Trackers.Count, initializes
			// nothing and raises no event.
			bool isValidTracker = trackingConfigXml.ActiveTracker >= 0 && trackingConfigXml.ActiveTracker < trackingConfigXml.Trackers.Count;
			if (isValidTracker)
			{
				var activeTracker = trackingConfigXml.Trackers[trackingConfigXml.ActiveTracker];
				InitializeTracker(activeTracker, startTracking);
			}
		}

		public void InitializeTrackerInternal(TrackerType trackerType, string configFile, AlignmentConfigXml alignmentConfig, bool startTracking)
		{
		    StartCoroutine(InitializeTrackerInternalAsync(trackerType, configFile, alignmentConfig, startTracking));
		}

	    /// <summary>
	    /// Driven by StartCoroutine, so the caller returns before any of this runs.
	    /// </summary>
	    public IEnumerator InitializeTrackerInternalAsync(TrackerType trackerType, string configFile, AlignmentConfigXml alignmentConfig, bool startTracking)
        {
		    DeinitializeTracker();

		    // Lets one frame pass between tearing down the old tracker and creating the new one.
		    yield return null;

            // Only Fake and Vuforia create a tracker; for any other type nothing is installed, yet
            // the event below still fires.
            switch (trackerType)
            {
                case TrackerType.Fake:
                {
                    InitializeFakeTracker(configFile, alignmentConfig, startTracking);
                    break;
                }
                case TrackerType.Vuforia:
                {
                    InitializeVuforiaTracker(configFile, alignmentConfig, startTracking);
                    break;
                }
            }

		    OnTrackerInitialized();
        }

	    private void OnTrackerInitialized()
	    {
	        if (TrackerInitializedEvent != null)
	        {
	            TrackerInitializedEvent(this, EventArgs.Empty);
	        }
	    }

	    private void InitializeVuforiaTracker(string configFile, AlignmentConfigXml alignmentConfig, bool startTracking)
		{
			var m_Tracker = VuforiaTracker.GetVuforiaTracker(this.unityProvider, arCamera);

			var trackerConfiguration = new VuforiaConfiguration();
			// Vuforia gets a full file path from the repository, whereas the fake tracker receives
			// the config name as given.
			trackerConfiguration.ConfigurationFile = repository.GetFilePath(configFile);
			trackerConfiguration.NearPlane = this.nearPlane;
			trackerConfiguration.FarPlane = this.farPlane;
			LoadAlignment(alignmentConfig, trackerConfiguration);

			InitializeAsCurrentTracker(m_Tracker, trackerConfiguration, startTracking);
		}

		/// <summary>
		/// The fake tracker gets no clip planes and no alignment targets.
		/// </summary>
		private void InitializeFakeTracker(string configFile, AlignmentConfigXml alignmentConfig, bool startTracking)
		{
			var m_Tracker = new FakeTracker(repository, unityProvider, snapshotReader);
			var trackerConfiguration = new TrackerConfiguration();
			trackerConfiguration.ConfigurationFile = configFile;

			InitializeAsCurrentTracker(m_Tracker, trackerConfiguration, startTracking);
		}

		/// <summary>
		/// The tracker must be installed on MetaTracker before Initialize, which then applies the
		/// configuration to it.
		/// </summary>
		private void InitializeAsCurrentTracker(ITracker tracker, TrackerConfiguration trackerConfiguration, bool startTracking)
		{
			MetaTracker.CurrentTracker = tracker;
			MetaTracker.Initialize(trackerConfiguration);
			if (startTracking)
			{
				MetaTracker.StartTracking();
			}
		}

		/// <summary>
		/// Builds the map from alignment targetId to target settings; it is created empty even when
		/// there is no alignment.
		/// </summary>
		private void LoadAlignment(AlignmentConfigXml alignmentConfig, TrackerConfiguration trackerConfiguration)
		{
			//Build dictionary from target-name to extended-target
			trackerConfiguration.TargetConfiguration = new Dictionary<string, TargetConfiguration>();

			if (alignmentConfig == null)
			{
				return;
			}

			Dictionary<string, bool> extendedTrackingMap = new Dictionary<string, bool>();

			//Build temp-dictionary: target-name -> extendedTracking-bool
			foreach (var target in TrackingConfigXml.Targets)
			{
				// Duplicate target names in the configuration make Add throw.
				extendedTrackingMap.Add(target.TargetName, target.ExtendedTracking);
			}

			foreach (var alignment in alignmentConfig.Alignments)
			{
				var targetConfiguration = new TargetConfiguration();
				targetConfiguration.Name = alignment.MapsToTarget;
				targetConfiguration.ReferencePose = alignment.ReferencePose;
				// A mapped target missing from the Targets list is given false as the fallback for
				// extended tracking.
				targetConfiguration.ExtendedTracking = extendedTrackingMap.GetValueOrDefault(targetConfiguration.Name, false);

				// Keyed by the alignment's targetId, so two alignments with the same id make Add
				// throw.
				trackerConfiguration.TargetConfiguration.Add(alignment.TargetId, targetConfiguration);
			}
		}

		/// <summary>
		/// Does nothing when no tracker is installed, so calling it from OnDestroy after another
		/// teardown is harmless.
		/// </summary>
		private void DeinitializeTracker()
		{
			if (MetaTracker.CurrentTracker == null)
			{
				return;
			}

			Log.Info("Deinitialize current tracker");
			MetaTracker.CurrentTracker.Deinitialize();
			MetaTracker.CurrentTracker = null;
		}

		private MetaTracker MetaTracker
		{
			get
			{
				return metaTracker as MetaTracker;
			}
		}

		/// <summary>
		/// Translates inspector data into the same shape as a loaded XML file; license keys stay
		/// empty and targets get no id and no extended tracking.
		/// </summary>
		private TrackingConfigXml CreateTrackingConfigXml(TrackingConfigEditor configEditor)
		{
			var trackingConfigXml = new TrackingConfigXml();

			// For example, index 1 with two editor trackers makes the second generated TrackerXml
			// the active one.
			trackingConfigXml.ActiveTracker = trackingConfigEditor.ActiveConfigurationIndex;

			trackingConfigXml.TrackerKeys = new List<TrackerKeyXml>();

			trackingConfigXml.Targets = new List<TargetXml>();
			foreach (var targetName in trackingConfigEditor.TargetNames)
			{
				var target = new TargetXml();
				target.TargetName = targetName;
				trackingConfigXml.Targets.Add(target);
			}

			trackingConfigXml.Datasets = new List<DatasetXml>();
			foreach (var tracker in configEditor.Trackers)
			{
				var dataset = new DatasetXml();
				dataset.ConfigFile = tracker.ConfigFile;
				dataset.TrackerType = tracker.TrackerType;
				dataset.TrackerSubType = TrackerSubType.Xml;
				trackingConfigXml.Datasets.Add(dataset);
			}

			trackingConfigXml.Trackers = new List<TrackerXml>();
			// One TrackerXml per editor tracker, in the same order as the datasets built above, so
			// the active index lines up with the editor list.
			foreach (var tracker in configEditor.Trackers)
			{
				var trackerConfig = new TrackerXml();
				trackerConfig.TrackerType = tracker.TrackerType;
				trackerConfig.TrackerSubType = TrackerSubType.Xml;
				trackerConfig.Name = tracker.Name;

				// Exactly one trackable object is added, whose Dataset is the config file; the
				// fake branch of InitializeTracker reads it as its config file.
				trackerConfig.TrackableObjects = new List<TrackableObjectXml>();
				var trackableObject = new TrackableObjectXml();
				trackableObject.Dataset = tracker.ConfigFile;
				trackerConfig.TrackableObjects.Add(trackableObject);

				trackingConfigXml.Trackers.Add(trackerConfig);
			}

			return trackingConfigXml;
		}

		[Serializable]
		public class TrackingConfigEditor
		{
			public bool useFakeTrackerInEditor;
			public int ActiveConfigurationIndex;
			public List<string> TargetNames;
			public List<TrackerConfigEditor> Trackers;
		}

		[Serializable]
		public class TrackerConfigEditor
		{
			public string Name;
			public string ConfigFile;
			/// <summary>
			/// New entries default to the fake tracker.
			/// </summary>
			public TrackerType TrackerType = TrackerType.Fake;
		}
	}
}
