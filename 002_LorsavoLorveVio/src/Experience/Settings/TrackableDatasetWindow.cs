#if UNITY_5_5_OR_NEWER
using UnityEngine;
using UnityEngine.UI;
using Kender.uGUI;
using IoC = Lorsavo.LorveVio.Core.IoC.IoCContainer;
using System;
using System.Collections;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Tracker;
using System.IO;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using Lorsavo.LorveVio.Experience.Tracker;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class TrackableDatasetWindow : WindowBehaviour
    {
        [SerializeField]
        private Toggle showAllToggler;

        [SerializeField]
        private ComboBox trackerTypeComboBox;

        [SerializeField]
        private ComboBox datasetFileComboBox;

        [SerializeField]
        private TrackableDatasetElement firstDatasetElement;

        [SerializeField]
        private TrackerAlignmentWindow trackerAlignmentWindow;

        public class TrackerDataSetArgs : EventArgs
        {
            public TrackerType selectedTrackerType;
            public string targetId;
            public string targetName;
            public string selectedDatasetFile;

            public TrackerDataSetArgs(TrackerType selectedTrackerType, string targetId, string targetName, string selectedDatasetFile)
            {
                this.selectedTrackerType = selectedTrackerType;
                this.targetId = targetId;
                this.targetName = targetName;
                this.selectedDatasetFile = selectedDatasetFile;
            }
        }

        #region IoC

        [Core.IoC.Inject]
        protected ITracker tracker;

        [Core.IoC.Inject]
        protected TrackerManager trackerManager;

        #endregion IoC

        private TrackerDatasetAccess trackerDatasetAccess;

        private List<TrackerType> trackerTypes;
        private List<string> datasetFiles;
        private List<TrackableDatasetElement> datasetElements;

        private TrackerType selectedTrackerType;
        private string selectedDatasetFile;
        private List<string> targetNames;

        public event EventHandler<TrackerDataSetArgs> ShowAlignmentLayerEvent;

        private void Awake()
        {
            base.Awake();
            IoC.Instance.BuildUp(this);
            trackerDatasetAccess = trackerManager.TrackerDatasetAccess;
            trackerTypes = new List<TrackerType>() { TrackerType.Vuforia };
            datasetElements = new List<TrackableDatasetElement>();
            datasetElements.Add(firstDatasetElement);
        }

        private void OnEnable()
        {
            showAllToggler.isOn = false;
            showAllToggler.onValueChanged.AddListener(HandleShowAllChanged);

            targetNames = new List<string>();
            foreach(var target in trackerManager.TrackingConfigXml.Targets)
            {
                targetNames.Add(target.TargetName);
            }
            StartCoroutine(InitializeComboBoxAsync());
        }

        private void OnDisable()
        {
            showAllToggler.onValueChanged.RemoveListener(HandleShowAllChanged);
            trackerTypeComboBox.OnItemSelected -= HandleTrackerTypeChanged;
            datasetFileComboBox.OnItemSelected -= HandleDatasetChanged;
            foreach (var datasetElement in datasetElements)
            {
                datasetElement.AlignmentButtonEvent -= HandleAlignmentButton;
            }
        }


        private IEnumerator InitializeComboBoxAsync()
        {
            // wait for activeness of the behaviour
            while (!trackerTypeComboBox.isActiveAndEnabled || !datasetFileComboBox.isActiveAndEnabled)
            {
                yield return null;
            }

            var items = trackerTypes.ConvertAll(t => t.ToString());
            var itemsArray = items.ToArray();
            trackerTypeComboBox.ClearItems();
            trackerTypeComboBox.AddItems(itemsArray);
            trackerTypeComboBox.SelectItem(0);

            trackerTypeComboBox.OnItemSelected += HandleTrackerTypeChanged;
            HandleTrackerTypeChanged(0 /* initial selection */);
        }

        private void HandleShowAllChanged(bool enable)
        {
            HandleTrackerTypeChanged(trackerTypeComboBox.SelectedIndex);
        }

        private void HandleTrackerTypeChanged(int index)
        {
            selectedTrackerType = trackerTypes[index];
            datasetFiles = trackerDatasetAccess.GetDatasetList(selectedTrackerType, showAllToggler.isOn);
            var trimmedFileNames = datasetFiles.ConvertAll(file => Path.GetFileName(file).TrimToLength(45 /* 45 chars incl. ellipses */, "..."));
            var datasetFilenamesArray = trimmedFileNames.ToArray();

            datasetFileComboBox.ClearItems();
            datasetFileComboBox.AddItems(datasetFilenamesArray);
            datasetFileComboBox.OnItemSelected += HandleDatasetChanged;
            datasetFileComboBox.SelectItem(0);
        }

        private void HandleDatasetChanged(int index)
        {
            var parent = firstDatasetElement.transform.parent;
            // always disable all dataset elements, to be overwritten/Instantiated
            foreach (var datasetElement in datasetElements)
            {
                datasetElement.AlignmentButtonEvent -= HandleAlignmentButton;
                datasetElement.gameObject.SetActive(false);
            }

            if (datasetFiles.Count == 0)
            {
                return;
            }
            selectedDatasetFile = datasetFiles[index];

            var targetIds = trackerDatasetAccess.GetTargetIds(selectedTrackerType, selectedDatasetFile);

            // add missing dataset elements
            for (int i = datasetElements.Count; i < targetIds.Count; i++)
            {
                var newListEntry = GameObject.Instantiate(firstDatasetElement.gameObject);
                newListEntry.transform.SetParent(parent, false);
                datasetElements.Add(newListEntry.GetComponent<TrackableDatasetElement>());
            }
            for (int i = 0; i < targetIds.Count; i++)
            {
                AlignmentXml alignment = trackerDatasetAccess.GetAlignmentXml(selectedDatasetFile, targetIds[i]);
                var selectedTargetId = alignment == null ? null : alignment.MapsToTarget;
                datasetElements[i].SetElement(i, targetIds[i], selectedTargetId, targetNames);
                datasetElements[i].gameObject.SetActive(true);
                datasetElements[i].AlignmentButtonEvent += HandleAlignmentButton;
            }
        }

        private void HandleAlignmentButton(string targetId, string targetName)
        {
            trackerAlignmentWindow.SetDataset(selectedTrackerType, targetId, targetName, selectedDatasetFile);
            
            if (ShowAlignmentLayerEvent != null)
            {
                ShowAlignmentLayerEvent(this, new TrackerDataSetArgs(selectedTrackerType, targetId, targetName, selectedDatasetFile));
            }
            else
            {
                trackerAlignmentWindow.OpenWindow();
            }
            
            CloseWindow();
        }
    }
}
#endif
