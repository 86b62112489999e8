/*
 * Wraps a parsed tracking configuration and a repository to answer questions about trackers,
 * datasets and alignments, and to write alignment and configuration changes back. Anything that
 * depends on the tracker kind goes through GetDatasetAccessImpl to an IDatasetAccess registered
 * per TrackerType. The nested VuforiaDatasetAccess is the one registered, and it calls back into
 * this outer instance to load XML, list repository files and filter them. The in-memory
 * trackingConfigXml is shared state: the constructor rewrites its paths with
 * PathUtils.EnsureForwardSeparator, SaveAlignment may add a dataset to it, and
 * SaveConfigurationXml writes a configuration and then replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Experience.Tracker;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class TrackerDatasetAccess
    {
        /// <summary>
        /// Repository resource id that SaveConfigurationXml writes to; its directory part becomes
        /// pathToTrackingConfig.
        /// </summary>
        private readonly string trackingConfigFile;
        /// <summary>
        /// Base directory that GetDatasetList passes to the tracker implementation for finding
        /// dataset files.
        /// </summary>
        private readonly string pathToTrackingConfig;
        /// <summary>
        /// Not readonly because SaveConfigurationXml replaces it with the object it has just saved.
        /// </summary>
        private TrackingConfigXml trackingConfigXml;
        /// <summary>
        /// Order matters: IndexOfTrackerType and IndexOfTrackerSubType return positions in these
        /// lists, or -1 for a value that isn't listed.
        /// </summary>
        private readonly List<TrackerType> trackerTypes;
        private readonly List<TrackerSubType> trackerSubTypes;
        /// <summary>
        /// One implementation per tracker type; a type with no entry makes GetDatasetAccessImpl log
        /// an error and return null.
        /// </summary>
        private readonly Dictionary<TrackerType, IDatasetAccess> datasetAccessImpls;
        private readonly IRepository repository;
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        public TrackerDatasetAccess(string trackingConfigFile, TrackingConfigXml trackingConfigXml, IRepository repository)
        {
            this.trackingConfigFile = trackingConfigFile;
            this.trackingConfigXml = trackingConfigXml;
            pathToTrackingConfig = Path.GetDirectoryName(this.trackingConfigFile);
            this.repository = repository;

            // define supported tracker
            trackerTypes = new List<TrackerType> { TrackerType.Vuforia };
            trackerSubTypes = new List<TrackerSubType> { TrackerSubType.Xml, TrackerSubType.Regular, TrackerSubType.Gravity, TrackerSubType.Slam };

            // add implementations
            datasetAccessImpls = new Dictionary<TrackerType, IDatasetAccess>();
            // The implementation gets this instance so it can reuse the private helpers for
            // loading XML, listing files and filtering datasets.
            datasetAccessImpls.Add(TrackerType.Vuforia, new VuforiaDatasetAccess(this));

            // make sure paths use forward
            ConvertFilePath(trackingConfigXml, PathUtils.EnsureForwardSeparator);
        }

        /// <summary>
        /// Returns the Value of the first TrackerKeys entry whose TrackerType matches, or null when
        /// none matches.
        /// </summary>
        public string GetLicenseKey(TrackerType trackerType)
        {
            foreach (TrackerKeyXml trackerKey in trackingConfigXml.TrackerKeys)
            {
                if (trackerKey.TrackerType == trackerType)
                {
                    return trackerKey.Value;
                }
            }

            return null;
        }

        public List<TrackerType> TrackerTypes { get { return trackerTypes; } }

        public List<TrackerSubType> TrackerSubTypes { get { return trackerSubTypes; } }

        public int IndexOfTrackerType(TrackerType trackerType)
        {
            return trackerTypes.IndexOf(trackerType);
        }

        public int IndexOfTrackerSubType(TrackerSubType trackerSubType)
        {
            return trackerSubTypes.IndexOf(trackerSubType);
        }

        /// <summary>
        /// Delegates to the implementation for trackerType, which reads the target names out of the
        /// dataset file.
        /// </summary>
        public List<string> GetTargetIds(TrackerType trackerType, string configFile)
        {
            IDatasetAccess datasetAccess = GetDatasetAccessImpl(trackerType);
            return datasetAccess.GetTargetIds(configFile);
        }

        public TrackerSubType GetSubType(TrackerType trackerType, string configFile)
        {
            IDatasetAccess datasetAccess = GetDatasetAccessImpl(trackerType);
            return datasetAccess.GetTrackerSubType(configFile);
        }

        /// <summary>
        /// Merges the files the implementation finds in the repository with every configured
        /// dataset of this tracker type, skipping duplicates, then sorts. With showAll false the
        /// implementation leaves out configured files, but this loop adds them back. Example: the
        /// repository has a.xml and b.xml, and a.xml is configured; the implementation returns
        /// [b.xml], the loop appends a.xml, and the sorted result is [a.xml, b.xml].
        /// </summary>
        public List<string> GetDatasetList(TrackerType trackerType, bool showAll)
        {
            IDatasetAccess datasetAccess = GetDatasetAccessImpl(trackerType);
            List<string> files = datasetAccess.GetDatasetList(pathToTrackingConfig, showAll);
            foreach (DatasetXml dataset in trackingConfigXml.Datasets)
            {
                if (dataset.TrackerType == trackerType && !files.Contains(dataset.ConfigFile))
                {
                    files.Add(dataset.ConfigFile);
                }
            }
            files.Sort();
            return files;
        }

        public TrackingConfigXml TrackingConfigXml { get { return trackingConfigXml; } }

        /// <summary>
        /// Returns the first tracker whose Name matches exactly; otherwise logs an error and
        /// returns null.
        /// </summary>
        public TrackerXml GetTrackerXml(string trackerName)
        {
            foreach (TrackerXml tracker in trackingConfigXml.Trackers)
            {
                if (tracker.Name == trackerName)
                {
                    return tracker;
                }
            }
            Log.Error("The TrackerXML with name: " + trackerName + " is not in the TrackingConfigXML!");
            return null;
        }

        /// <summary>
        /// Chooses the implementation from the tracker's own TrackerType, and that implementation
        /// fills the out parameter.
        /// </summary>
        public string GetTrackerConfiguration(TrackerXml trackerXml, out AlignmentConfigXml alignmentConfig)
        {
            IDatasetAccess datasetAccess = GetDatasetAccessImpl(trackerXml.TrackerType);
            return datasetAccess.GetTrackerConfiguration(trackerXml, out alignmentConfig);
        }

        /// <summary>
        /// Returns the first tracker, in configuration order, that has any trackable object whose
        /// Dataset equals the argument. The comparison is exact string equality, and the argument's
        /// path is not normalised.
        /// </summary>
        public TrackerXml GetTrackerXmlForDataset(string dataset)
        {
            foreach (TrackerXml tracker in trackingConfigXml.Trackers)
            {
                foreach (TrackableObjectXml trackableObject in tracker.TrackableObjects)
                {
                    if (trackableObject.Dataset == dataset)
                    {
                        return tracker;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Exact match on ConfigFile, first hit or null; SaveAlignment uses the null result to
        /// decide whether to add a new dataset entry.
        /// </summary>
        public DatasetXml GetDatasetXml(string datasetFile)
        {
            foreach (DatasetXml dataset in trackingConfigXml.Datasets)
            {
                if (dataset.ConfigFile == datasetFile)
                {
                    return dataset;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null without touching the repository when the dataset is unknown or has no
        /// alignment file; otherwise loads and deserializes that file.
        /// </summary>
        public AlignmentConfigXml GetAlignmentConfigXmlForDataset(string datasetFile)
        {
            DatasetXml datasetXml = GetDatasetXml(datasetFile);
            if (datasetXml == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(datasetXml.AlignmentFile))
            {
                return null;
            }

            return GetAlignmentConfigXml(datasetXml.AlignmentFile);
        }

        /// <summary>
        /// Returns null when the repository gives no stream; the using block disposes the stream
        /// after deserialization.
        /// </summary>
        public AlignmentConfigXml GetAlignmentConfigXml(string alignmentFile)
        {
            using (Stream stream = repository.LoadStream(alignmentFile, ResourceType.Any))
            {
                if (stream == null)
                {
                    return null;
                }
                return XmlUtils.DeserializeFromStream<AlignmentConfigXml>(stream);
            }
        }

        /// <summary>
        /// First alignment with an equal TargetId, or null; SaveAlignment uses this to choose
        /// between updating an entry and appending one.
        /// </summary>
        public AlignmentXml GetAlignmentXml(AlignmentConfigXml alignmentConfig, string targetId)
        {
            foreach (AlignmentXml alignmentXml in alignmentConfig.Alignments)
            {
                if (targetId == alignmentXml.TargetId)
                {
                    return alignmentXml;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Logs and returns null when the dataset is unknown or its alignment file can't be loaded;
        /// otherwise returns the first entry of Alignments.
        /// </summary>
        public AlignmentXml GetFirstAlignmentXml(string datasetFile)
        {
            DatasetXml datasetXml = GetDatasetXml(datasetFile);
            if (datasetXml == null)
            {
                Log.ErrorFormat("Can not find the dataset '{0}' in the tracking configuration. Check your tracking-configuration.", datasetFile);
                return null;
            }
            
            AlignmentConfigXml alignmentConfig = GetAlignmentConfigXml(datasetXml.AlignmentFile);
            if (alignmentConfig == null)
            {
                Log.ErrorFormat("Error reading the alignment file '{0}'. Check your tracking-configuration.", datasetXml.AlignmentFile);
                return null;
            }
            return alignmentConfig.Alignments[0];
        }

        /// <summary>
        /// Chains the dataset lookup, the alignment-file load and the target search; a miss at any
        /// step returns null without logging.
        /// </summary>
        public AlignmentXml GetAlignmentXml(string datasetFile, string targetId)
        {
            DatasetXml datasetXml = GetDatasetXml(datasetFile);
            if (datasetXml == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(datasetXml.AlignmentFile))
            {
                return null;
            }

            AlignmentConfigXml alignmentConfig = GetAlignmentConfigXml(datasetXml.AlignmentFile);
            if (alignmentConfig == null)
            {
                return null;
            }

            return GetAlignmentXml(alignmentConfig, targetId);
        }

        /// <summary>
        /// Upserts one alignment: finds or creates the dataset entry, gives it an alignment file
        /// name if it has none, loads or creates the alignment list, updates or appends the
        /// target's entry, and then writes both the alignment file and the whole configuration.
        /// </summary>
        public void SaveAlignment(TrackerType trackerType, string datasetFile, AlignmentXml newAlignment)
        {
            Log.InfoFormat("SaveAlignment with file: '{0}' and content:\n{1}", datasetFile, newAlignment);

            // ensure dataset xml exists
            DatasetXml datasetXml = GetDatasetXml(datasetFile);
            if (datasetXml == null)
            {
                datasetXml = new DatasetXml();
                datasetXml.TrackerType = trackerType;
                // The sub type comes from the tracker implementation; the registered one returns
                // TrackerSubType.Xml for any file.
                datasetXml.TrackerSubType = GetSubType(trackerType, datasetFile);
                datasetXml.ConfigFile = datasetFile;
                trackingConfigXml.Datasets.Add(datasetXml);
            }

            // ensure the dataset has an alignment file
            if (string.IsNullOrEmpty(datasetXml.AlignmentFile))
            {
                // The name ends in "alignment.xml", so IsDatasetValid keeps these files out of
                // dataset lists. Example: "vuforia/cards.xml" becomes
                // "vuforia/cards.xml_alignment.xml".
                datasetXml.AlignmentFile = datasetFile + "_alignment.xml";
            }

            AlignmentConfigXml alignmentConfigXml = GetAlignmentConfigXml(datasetXml.AlignmentFile);
            
            // ensure alignment config xml exists
            // If not configuration file exists, create an empty config object
            if (alignmentConfigXml == null)
            {
                alignmentConfigXml = new AlignmentConfigXml();
                alignmentConfigXml.Alignments = new List<AlignmentXml>();
            }

            // A matching entry is updated in place by copying three fields, so its other
            // properties keep their stored values; a target with no match is appended as the given
            // object.
            AlignmentXml selectedAlignment = GetAlignmentXml(alignmentConfigXml, newAlignment.TargetId);
            if (selectedAlignment != null)
            {
                selectedAlignment.TargetId = newAlignment.TargetId;
                selectedAlignment.MapsToTarget = newAlignment.MapsToTarget;
                selectedAlignment.ReferencePose = newAlignment.ReferencePose;
            }
            else
            {
                alignmentConfigXml.Alignments.Add(newAlignment);
            }

            // save alignment
            using (Stream stream = XmlUtils.SerializeAsStream(alignmentConfigXml))
            {
                // The whole list is serialized, so entries for other targets already in the file
                // are written back unchanged.
                repository.SaveStream(datasetXml.AlignmentFile, stream);
            }

            // save configuration
            SaveConfigurationXml(trackingConfigXml);
        }

        /// <summary>
        /// Serializes the given object to trackingConfigFile and only then makes it the current
        /// configuration, so if serializing or saving throws, the old configuration stays in place.
        /// Paths are saved in whatever form the object holds.
        /// </summary>
        public void SaveConfigurationXml(TrackingConfigXml newTrackingConfigXml)
        {
            Log.InfoFormat("SaveConfigurationXml in file '{0}' with content:\n{1}", trackingConfigFile, newTrackingConfigXml);
            using (Stream stream = XmlUtils.SerializeAsStream(newTrackingConfigXml))
            {
                repository.SaveStream(trackingConfigFile, stream);
            }
            trackingConfigXml = newTrackingConfigXml;
            Log.Info("Successfully saved the tracking configuration to file: " + trackingConfigFile);
        }

        /// <summary>
        /// Collects the ConfigFile of every configured dataset of the type; IsDatasetValid uses
        /// this to hide files that are already configured.
        /// </summary>
        private List<string> GetExistingDataset(TrackerType trackerType)
        {
            List<string> datasetFiles = new List<string>();
            foreach (DatasetXml dataset in trackingConfigXml.Datasets)
            {
                if (dataset.TrackerType == trackerType)
                {
                    datasetFiles.Add(dataset.ConfigFile);
                }
            }
            return datasetFiles;
        }

        /// <summary>
        /// Turns a null result from the repository into an empty list so callers can enumerate it
        /// without checking.
        /// </summary>
        private IList<string> GetDatasetFiles(string datasetPath, string fileFilter)
        {
            IList<string> datasetList = repository.GetResourceList(datasetPath, fileFilter);
            if (datasetList == null)
            {
                datasetList = new List<string>();
            }
            return datasetList;
        }

        /// <summary>
        /// Alignment files are excluded even when showAll is set; any other file passes when
        /// showAll is set or it is not yet configured. Example: "cards.xml_alignment.xml" gives
        /// false, and a configured "cards.xml" with showAll false gives false.
        /// </summary>
        private bool IsDatasetValid(string file, List<string> existingFiles, bool showAll)
        {
            // exclude alignment files
            if (file.EndsWith("alignment.xml"))
            {
                return false;
            }

            return showAll || !existingFiles.Contains(file);
        }

        /// <summary>
        /// TryGetValue leaves the out value null when the key is absent; that null is logged and
        /// returned to the caller.
        /// </summary>
        private IDatasetAccess GetDatasetAccessImpl(TrackerType trackerType)
        {
            IDatasetAccess datasetAccess;
            datasetAccessImpls.TryGetValue(trackerType, out datasetAccess);
            if (datasetAccess == null)
            {
                Log.Error("Can not find a IDatasetAccess implementation for + " + trackerType);
            }
            return datasetAccess;
        }

        /// <summary>
        /// Applies the function to every dataset's AlignmentFile and ConfigFile and to every
        /// trackable object's Dataset, changing the object in place. The constructor passes the
        /// instance it was handed, so the caller's object changes too.
        /// </summary>
        private void ConvertFilePath(TrackingConfigXml trackingConfig, Func<string, string> convertPathFunc)
        {
            foreach (DatasetXml dataset in trackingConfig.Datasets)
            {
                dataset.AlignmentFile = convertPathFunc.Invoke(dataset.AlignmentFile);
                dataset.ConfigFile = convertPathFunc.Invoke(dataset.ConfigFile);
            }

            foreach (TrackerXml trackerXml in trackingConfig.Trackers)
            {
                foreach (TrackableObjectXml trackableObject in trackerXml.TrackableObjects)
                {
                    trackableObject.Dataset = convertPathFunc.Invoke(trackableObject.Dataset);
                }
            }
        }

        /// <summary>
        /// Returns null both when the repository has no stream and when loading or parsing throws;
        /// the exception is logged, not rethrown.
        /// </summary>
        private XmlDocument LoadXmlDocument(string resourceId)
        {
            try
            {
                using (Stream stream = repository.LoadStream(resourceId, ResourceType.Any))
                {
                    if (stream == null)
                    {
                        return null;
                    }

                    return XmlUtils.LoadXmlDocument(stream);
                }
            }
            catch (Exception e)
            {
                Log.Error("Error loading xml-document with resource-id: " + resourceId, e);
                return null;
            }
        }

        /// <summary>
        /// Asks the repository whether the dataset resolves to a file path and logs when it
        /// doesn't; returns datasetFile in either case.
        /// </summary>
        private string CheckDatasetFile(string datasetFile)
        {
            string filePath = repository.GetFilePath(datasetFile, true, ResourceType.Any);
            if (filePath == null)
            {
                Log.ErrorFormat("Can not find the dataset file: '{0}'. Check your tracking configuration.", datasetFile);
            }
            return datasetFile;
        }

        /// <summary>
        /// Tracker logic for TrackerType.Vuforia; it keeps the outer instance so it can call that
        /// instance's private helpers, which a nested class may access.
        /// </summary>
        private class VuforiaDatasetAccess : IDatasetAccess
        {
            private TrackerDatasetAccess datasetAccess;

            public VuforiaDatasetAccess(TrackerDatasetAccess datasetAccess)
            {
                this.datasetAccess = datasetAccess;
            }

            /// <summary>
            /// Returns the name attribute of each direct child of the tracking section, in document
            /// order. Children without one are skipped, including text or comment nodes whose
            /// Attributes is null. If the document fails to load or the section is missing, it
            /// returns an empty list.
            /// </summary>
            public List<string> GetTargetIds(string configFile)
            {
                XmlDocument xmlDocument = datasetAccess.LoadXmlDocument(configFile);
                if (xmlDocument == null)
                {
                    Log.Error("Can not load the xml-document: " + configFile);
                    return new List<string>();
                }

                // The path is resolved from the document node, so the root element must carry this
                // first name.
                string trackingSectionPath = "QCARConfig/Tracking";
                XmlNode trackingSection = xmlDocument.SelectSingleNode(trackingSectionPath);
                if (trackingSection == null)
                {
                    Log.ErrorFormat("Invalid Vuforia XML file '{0}'. Can not find the node at path '{1}'", configFile, trackingSectionPath);
                    return new List<string>();
                }

                // go through all trackable-objects
                List<string> targetIds = new List<string>();
                foreach (XmlNode trackableNode in trackingSection.ChildNodes)
                {
                    XmlAttribute nameAttribute = trackableNode.Attributes == null ? null : trackableNode.Attributes.GetNamedItem("name") as XmlAttribute;
                    if (nameAttribute != null)
                    {
                        targetIds.Add(nameAttribute.Value);
                    }
                }
                return targetIds;
            }

            /// <summary>
            /// Looks for *.xml files in the "vuforia" folder under the configuration directory and
            /// keeps the ones IsDatasetValid accepts.
            /// </summary>
            public List<string> GetDatasetList(string configPathUrl, bool showAll)
            {
                List<string> existingFiles = datasetAccess.GetExistingDataset(TrackerType.Vuforia);
                List<string> files = new List<string>();

                string datasetPath = PathUtils.CombinePathForward(configPathUrl, "vuforia");
                IList<string> datasetList = datasetAccess.GetDatasetFiles(datasetPath, "*.xml");
                foreach (string file in datasetList)
                {
                    if (datasetAccess.IsDatasetValid(file, existingFiles, showAll))
                    {
                        files.Add(file);
                    }
                }
                return files;
            }

            public TrackerSubType GetTrackerSubType(string configFile)
            {
                return TrackerSubType.Xml;
            }

            /// <summary>
            /// Uses only the first trackable object, whose dataset supplies both the alignment
            /// configuration (null if it has none) and the returned dataset id. With no trackable
            /// objects, it logs, sets the out value to null and returns an empty string.
            /// </summary>
            public string GetTrackerConfiguration(TrackerXml tracker, out AlignmentConfigXml alignmentConfig)
            {
                if (tracker.TrackableObjects.Count == 0)
                {
                    Log.Error("Can not find trackable-objects for the configuration: " + tracker.Name);
                    alignmentConfig = null;
                    return string.Empty;
                }

                alignmentConfig = datasetAccess.GetAlignmentConfigXmlForDataset(tracker.TrackableObjects[0].Dataset);
                return datasetAccess.CheckDatasetFile(tracker.TrackableObjects[0].Dataset);
            }

            public void AddResources(List<string> resourceIds)
            {
            }
        }

        /// <summary>
        /// The contract each tracker implementation fulfils; GetDatasetList receives the
        /// configuration's directory, not a file.
        /// </summary>
        private interface IDatasetAccess
        {
            List<string> GetTargetIds(string configFile);
            List<string> GetDatasetList(string configPathUrl, bool showAll);
            TrackerSubType GetTrackerSubType(string configFile);
            string GetTrackerConfiguration(TrackerXml trackerXml, out AlignmentConfigXml alignmentConfig);
            void AddResources(List<string> resourceIds);
        } 
    }
}
