/*
 * Edits tracker configurations: a name, tracker type and subtype, and a list of datasets as
 * trackable objects. On each enable it takes a Clone() of the tracking XML and writes that object
 * back only on save or delete. The first entry of the configuration combo is "Add new
 * configuration", so combo index i > 0 maps to Trackers[i - 1]. trackerXml is the configuration
 * being edited. UpdateTrackerXml filters the dataset combo by its type and subtype, and
 * UpdateTrackerDataset redraws one row per trackable object from a pool cloned from
 * firstConfigElement. A dataset set through SetConfigurationForDataset is preloaded into a new
 * configuration for one opening.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using Lorsavo.LorveVio.Experience.Tracker;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Settings
{
	public class TrackingConfigWindow : WindowBehaviour
	{
		[SerializeField]
		private InputField configNameInput;
		[SerializeField]
		private Kender.uGUI.ComboBox configurationComboBox;
		[SerializeField]
		private Kender.uGUI.ComboBox trackerTypeComboBox;
		[SerializeField]
		private Kender.uGUI.ComboBox trackerSubTypeComboBox;
		[SerializeField]
		private Kender.uGUI.ComboBox datasetComboBox;
		[SerializeField]
		private Button addDatasetButton;
		[SerializeField]
		private Button saveButton;
		[SerializeField]
		private Button deleteButton;

		/// <summary>
		/// Row template; it stays element 0 of configElements, and extra rows are instantiated
		/// copies under the same parent.
		/// </summary>
		[SerializeField]
		private TrackerConfigElement firstConfigElement;

		[Inject]
		protected TrackerManager trackerManager;
		private TrackerDatasetAccess trackerDatasetAccess;

		/// <summary>
		/// Replaced on every OnEnable; all edits, saves and deletes go through this object.
		/// </summary>
		private TrackingConfigXml trackingConfigXml;
		/// <summary>
		/// The configuration being edited: a new object for combo index 0, otherwise the element of
		/// trackingConfigXml.Trackers itself, so edits change that list entry.
		/// </summary>
		private TrackerXml trackerXml;
		/// <summary>
		/// Parallel to the dataset combo: datasetList[i] is the dataset shown at combo index i.
		/// </summary>
		private List<DatasetXml> datasetList;
		/// <summary>
		/// Row pool; rows are hidden and reused, never destroyed.
		/// </summary>
		private List<TrackerConfigElement> configElements;
		/// <summary>
		/// Config file of a dataset to preload; cleared in OnDisable so it applies to one opening
		/// only.
		/// </summary>
		private string configForDataset;

		public void SetConfigurationForDataset (string configForDataset)
		{
			this.configForDataset = configForDataset;
		}

		private void Awake ()
		{
			base.Awake ();
			IoCContainer.Instance.BuildUp (this);
			trackerDatasetAccess = trackerManager.TrackerDatasetAccess;
			configElements = new List<TrackerConfigElement> ();
			configElements.Add (firstConfigElement);
			datasetList = new List<DatasetXml> ();
		}

		private void OnEnable ()
		{
			trackingConfigXml = trackerDatasetAccess.TrackingConfigXml.Clone ();
			addDatasetButton.onClick.AddListener (HandleAddDataset);
			saveButton.onClick.AddListener (HandleSaveConfiguration);
			deleteButton.onClick.AddListener (HandleDeleteConfiguration);
			configNameInput.interactable = true;
			trackerTypeComboBox.Interactable = true;
			trackerSubTypeComboBox.Interactable = true;
			configNameInput.text = string.Empty;
			StartCoroutine (InitializeComboBoxAsync ());
		}

		private void OnDisable ()
		{
			configurationComboBox.OnItemSelected -= HandleConfigurationChanged;
			trackerTypeComboBox.OnItemSelected -= HandleTrackerTypeChanged;
			trackerSubTypeComboBox.OnItemSelected -= HandleTrackerSubTypeChanged;
			addDatasetButton.onClick.RemoveListener (HandleAddDataset);
			saveButton.onClick.RemoveListener (HandleSaveConfiguration);
			deleteButton.onClick.RemoveListener (HandleDeleteConfiguration);
			foreach (TrackerConfigElement element in configElements)
			{
				element.RemoveButtonEvent -= HandleRemoveDataset;
			}
			configForDataset = null;
		}

		private IEnumerator InitializeComboBoxAsync ()
		{
			// All four combo boxes must be active before they are filled.
			while (!configurationComboBox.isActiveAndEnabled || !trackerTypeComboBox.isActiveAndEnabled || !trackerSubTypeComboBox.isActiveAndEnabled || !datasetComboBox.isActiveAndEnabled)
			{
				yield return null;
			}

			configurationComboBox.ClearItems ();
			configurationComboBox.AddItems ("Add new configuration");
			var nameItems = trackingConfigXml.Trackers.ConvertAll (t => t.Name.TrimToLength (58));
			configurationComboBox.AddItems (nameItems.ToArray ());

			trackerTypeComboBox.ClearItems ();
			var typeItems = trackerDatasetAccess.TrackerTypes.ConvertAll (t => t.ToString ());
			trackerTypeComboBox.AddItems (typeItems.ToArray ());
			trackerTypeComboBox.SelectItem (0);
			// Subscribed after the initial SelectItem(0), as is the subtype combo, so these first
			// selections bypass the handlers.
			trackerTypeComboBox.OnItemSelected += HandleTrackerTypeChanged;

			trackerSubTypeComboBox.ClearItems ();
			var subtypeItems = trackerDatasetAccess.TrackerSubTypes.ConvertAll (t => t.ToString ());
			trackerSubTypeComboBox.AddItems (subtypeItems.ToArray ());
			trackerSubTypeComboBox.SelectItem (0);
			trackerSubTypeComboBox.OnItemSelected += HandleTrackerSubTypeChanged;

			// Subscribed before SelectItem(0), unlike the type and subtype combos.
			configurationComboBox.OnItemSelected += HandleConfigurationChanged;
			configurationComboBox.SelectItem (0);

			// Creates a configuration of the dataset's type and subtype, rebuilds datasetList
			// through UpdateTrackerXml (which IndexOf needs), selects that dataset and adds it as
			// the first trackable object.
			if (configForDataset != null)
			{
				DatasetXml datasetXml = trackingConfigXml.GetDataset(configForDataset);
				CreateNewConfiguration (datasetXml.TrackerType, datasetXml.TrackerSubType);
				UpdateTrackerXml ();
				datasetComboBox.SelectItem (datasetList.IndexOf (datasetXml));
				HandleAddDataset ();
			}

			UpdateTrackerXml ();
		}

		/// <summary>
		/// Index 0 starts a new configuration from the currently selected type and subtype and
		/// unlocks the inputs. Any other index loads Trackers[index - 1] (combo index 2 gives
		/// Trackers[1]) and locks the name, type and subtype.
		/// </summary>
		private void HandleConfigurationChanged (int index)
		{
			if (index == 0)
			{
				TrackerType trackerType = trackerDatasetAccess.TrackerTypes [trackerTypeComboBox.SelectedIndex];
				TrackerSubType trackerSubType = trackerDatasetAccess.TrackerSubTypes [trackerSubTypeComboBox.SelectedIndex];
				CreateNewConfiguration (trackerType, trackerSubType);
				UpdateTrackerXml ();
				configNameInput.interactable = true;
				trackerTypeComboBox.Interactable = true;
				trackerSubTypeComboBox.Interactable = true;
			}
			else
			{
				trackerXml = trackingConfigXml.Trackers [index - 1];
				configNameInput.text = trackerXml.Name;
				TrackerType trackerType = trackerXml.TrackerType;
				TrackerSubType trackerSubType = trackerXml.TrackerSubType;
				trackerTypeComboBox.SelectItem (trackerDatasetAccess.IndexOfTrackerType (trackerType));
				trackerSubTypeComboBox.SelectItem (trackerDatasetAccess.IndexOfTrackerSubType (trackerSubType));
				UpdateTrackerXml ();
				configNameInput.interactable = false;
				trackerTypeComboBox.Interactable = false;
				trackerSubTypeComboBox.Interactable = false;
			}
		}

		/// <summary>
		/// Resets the subtype to the first entry and calls the subtype handler directly with 0, so
		/// the subtype and the dataset list follow the new type.
		/// </summary>
		private void HandleTrackerTypeChanged (int index)
		{
			trackerXml.TrackerType = trackerDatasetAccess.TrackerTypes [index];
			trackerSubTypeComboBox.SelectItem (0);
			HandleTrackerSubTypeChanged (0);
		}

		private void HandleTrackerSubTypeChanged (int index)
		{
			trackerXml.TrackerSubType = trackerDatasetAccess.TrackerSubTypes [index];
			// Only a new configuration (combo index 0) loses its trackable objects here; an
			// existing one keeps its list.
			if (configurationComboBox.SelectedIndex == 0)
			{
				trackerXml.TrackableObjects.Clear ();
			}
			datasetComboBox.SelectItem (0);
			UpdateTrackerXml ();
		}

		/// <summary>
		/// Adds the selected dataset as a trackable object unless one with the same Dataset file is
		/// already present, then renumbers target ids. With no matching datasets nothing happens.
		/// </summary>
		private void HandleAddDataset ()
		{
			if (datasetList.Count == 0)
			{
				return;
			}

			DatasetXml datasetXml = datasetList [datasetComboBox.SelectedIndex];
			bool alreadyInConfig = false;
			foreach(TrackableObjectXml trackableObject in trackerXml.TrackableObjects)
			{
				if (trackableObject.Dataset == datasetXml.ConfigFile)
				{
					alreadyInConfig = true;
					break;
				}
			}
			if (alreadyInConfig)
			{
				return;
			}
			TrackableObjectXml trackableObjectXml = new TrackableObjectXml();
			trackableObjectXml.Dataset = datasetXml.ConfigFile;
			trackerXml.TrackableObjects.Add (trackableObjectXml);
			InitializeTargetIds (trackerXml);
			UpdateTrackerDataset ();
		}

		/// <summary>
		/// index is the row position the element was given in SetElement. Removing row 0 of three
		/// leaves two objects renumbered "1" and "2".
		/// </summary>
		private void HandleRemoveDataset (int index)
		{
			trackerXml.TrackableObjects.RemoveAt (index);
			InitializeTargetIds (trackerXml);
			UpdateTrackerDataset ();
		}

		/// <summary>
		/// The name comes from the input only for a new configuration, because the input is locked
		/// for existing ones. A missing name or an empty dataset list logs a warning and keeps the
		/// window open, and a new configuration is appended only after this check passes.
		/// </summary>
		private void HandleSaveConfiguration ()
		{
			if (configurationComboBox.SelectedIndex == 0)
			{
				trackerXml.Name = configNameInput.text;
			}
			if (string.IsNullOrEmpty (trackerXml.Name) || trackerXml.TrackableObjects.Count == 0)
			{
				Log.Warn ("Specify a tracker name and at least one tracking dataset.");
				return;
			}
			if (configurationComboBox.SelectedIndex == 0)
			{
				trackingConfigXml.Trackers.Add (trackerXml);
			}
			trackerDatasetAccess.SaveConfigurationXml (trackingConfigXml);
			CloseWindow ();
		}

		/// <summary>
		/// Index 0 is the "add new" entry, so nothing is deleted; otherwise Trackers[index - 1] is
		/// removed and saved.
		/// </summary>
		private void HandleDeleteConfiguration ()
		{
			if (configurationComboBox.SelectedIndex == 0)
			{
				return;
			}
			trackingConfigXml.Trackers.RemoveAt (configurationComboBox.SelectedIndex - 1);
			trackerDatasetAccess.SaveConfigurationXml (trackingConfigXml);
			CloseWindow ();
		}

		/// <summary>
		/// Rebuilds datasetList and the combo from datasets matching both type and subtype, each
		/// shown as its file name trimmed to 50 characters. A MidAir configuration takes at most
		/// one dataset, so adding is disabled once it has one.
		/// </summary>
		private void UpdateTrackerXml ()
		{
			configNameInput.text = trackerXml.Name;
			var trackerType = trackerXml.TrackerType;
			var trackerSubType = trackerXml.TrackerSubType;
			datasetList.Clear ();
			datasetComboBox.ClearItems ();
			List<string> nameItems = new List<string> ();
			foreach (DatasetXml datasetXml in trackingConfigXml.Datasets)
			{
				if (datasetXml.TrackerType == trackerType && datasetXml.TrackerSubType == trackerSubType)
				{
					datasetList.Add(datasetXml);
					nameItems.Add(Path.GetFileName(datasetXml.ConfigFile).TrimToLength(50));
				}
			}
			datasetComboBox.AddItems(nameItems.ToArray());
			addDatasetButton.interactable = trackerSubType != TrackerSubType.MidAir || trackerXml.TrackableObjects.Count == 0;
			UpdateTrackerDataset ();
		}

		/// <summary>
		/// Every row is first unsubscribed and hidden, so each visible row ends with exactly one
		/// subscription.
		/// </summary>
		private void UpdateTrackerDataset()
		{
			Transform content = firstConfigElement.transform.parent;
			foreach (TrackerConfigElement configElement in configElements)
			{
				configElement.RemoveButtonEvent -= HandleRemoveDataset;
				configElement.gameObject.SetActive (false);
			}
			// Grows the pool so it holds more elements than trackables. With 1 element and 3
			// trackables, i runs 0 to 2 and adds 3.
			for (int i = configElements.Count - 1; i < trackerXml.TrackableObjects.Count; ++i)
			{
				GameObject newElementGameObject = GameObject.Instantiate (firstConfigElement.gameObject);
				newElementGameObject.transform.SetParent (content, false);
				configElements.Add (newElementGameObject.GetComponent<TrackerConfigElement>());
			}
			for (int i = 0; i < trackerXml.TrackableObjects.Count; ++i)
			{
				string targetId = "-";
				string mapsToTarget = "-";
				string dataset = trackerXml.TrackableObjects [i].Dataset;
				// MidAir rows show "-" for target id and alignment. Other rows show the id and the
				// MapsToTarget of the dataset's first alignment, if it has one.
				if (trackerXml.TrackerSubType != TrackerSubType.MidAir)
				{
					targetId = trackerXml.TrackableObjects [i].TargetId.ToString ();
					AlignmentXml alignmentXml = trackerDatasetAccess.GetFirstAlignmentXml (dataset);
					if (alignmentXml != null)
					{
						mapsToTarget = alignmentXml.MapsToTarget;
					}
				}
				configElements [i].SetElement(i, targetId, mapsToTarget, dataset);
				configElements [i].gameObject.SetActive (true);
				configElements [i].RemoveButtonEvent += HandleRemoveDataset;
			}
		}

		/// <summary>
		/// The new configuration has an empty name and is added to trackingConfigXml only when
		/// saved.
		/// </summary>
		private void CreateNewConfiguration(TrackerType trackerType, TrackerSubType trackerSubType)
		{
			trackerXml = new TrackerXml ();
			trackerXml.Name = string.Empty;
			trackerXml.TrackerType = trackerType;
			trackerXml.TrackerSubType = trackerSubType;
			trackerXml.TrackableObjects = new List<TrackableObjectXml> ();
			configNameInput.text = trackerXml.Name;
			trackerTypeComboBox.SelectItem (trackerDatasetAccess.IndexOfTrackerType (trackerType));
			trackerSubTypeComboBox.SelectItem (trackerDatasetAccess.IndexOfTrackerSubType (trackerSubType));
		}

		/// <summary>
		/// Target ids are 1-based position strings, so three objects get "1", "2", "3"; they are
		/// reassigned after every add and remove.
		/// </summary>
		private void InitializeTargetIds(TrackerXml trackerXml)
		{
			for (int i = 0; i < trackerXml.TrackableObjects.Count; ++i)
			{
				int targetId = i + 1;
				trackerXml.TrackableObjects [i].TargetId = targetId.ToString ();
			}
		}
	}
}
