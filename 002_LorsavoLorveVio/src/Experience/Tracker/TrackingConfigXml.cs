/*
 * Defines the XmlSerializer shape of a tracking configuration: license keys, targets, datasets and
 * tracker configurations, with an index selecting the active tracker. Enum attributes are kept as
 * raw strings and only parsed when read, and a nullable integer id is exposed through a string
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Tracker;

namespace Lorsavo.LorveVio.Experience.Tracker
{
	[XmlRoot("TrackingConfig")]
	public class TrackingConfigXml
	{
		/// <summary>
		/// Index into Trackers; the loader accepts only values from 0 to Trackers.Count - 1.
		/// </summary>
		[XmlAttribute("activeTracker")]
		public int ActiveTracker;

		/// <summary>
		/// The XML element names differ from the member names, so files use LicenseKeys,
		/// TrackableDataset and Configurations.
		/// </summary>
		[XmlArray("LicenseKeys"), XmlArrayItem("TrackerKey")]
		public List<TrackerKeyXml> TrackerKeys;

		[XmlArray("Targets"), XmlArrayItem("Target")]
		public List<TargetXml> Targets;

		[XmlArray("TrackableDataset"), XmlArrayItem("Dataset")]
		public List<DatasetXml> Datasets;

		[XmlArray("Configurations"), XmlArrayItem("Tracker")]
		public List<TrackerXml> Trackers;

		/// <summary>
		/// MemberwiseClone is shallow: the copy shares the same lists and entries, so editing a
		/// list through one object also changes the other.
		/// </summary>
		public TrackingConfigXml Clone()
		{
			return (TrackingConfigXml)this.MemberwiseClone();
		}

		/// <summary>
		/// Linear search by exact, case-sensitive path; returns the first match, or null when none
		/// matches.
		/// </summary>
		public DatasetXml GetDataset(string datasetFile)
		{
			foreach (var dataset in Datasets)
			{
				if (dataset.ConfigFile == datasetFile)
				{
					return dataset;
				}
			}

			return null;
		}
	}

	public class TrackerKeyXml
	{
		private string typeAsString;

		[XmlAttribute("type")]
		public TrackerType TrackerType
		{
			get
			{
				// Parsed on every read, so reading it before a value is set, or after a file gave
				// an unknown name, throws.
				return (TrackerType)Enum.Parse(typeof(TrackerType), typeAsString);
			}

			set
			{
				typeAsString = value.ToString();
			}
		}

		[XmlAttribute("value")]
		public string Value;
	}

	public class TargetXml
	{
		[XmlIgnore]
		public int? TargetId;

		[XmlAttribute("id")]
		public string TargetIdAsString
		{
			get { return TargetId.HasValue ? TargetId.Value.ToString() : null; }
			// A missing or empty attribute leaves the id null; a non-numeric value makes int.Parse
			// throw a FormatException.
			set { TargetId = string.IsNullOrEmpty(value) ? (int?)null : int.Parse(value); }
		}

		[XmlAttribute("name")]
		public string TargetName;

		[XmlAttribute("extendedTracking")]
		public bool ExtendedTracking { get; set; }

		public bool ShouldSerializeTargetId()
		{
			return TargetId != null;
		}
	}

	public class DatasetXml
	{
		private string typeAsString;
		private string subTypeAsString;

		[XmlAttribute("type")]
		public TrackerType TrackerType
		{
			get
			{
				return (TrackerType)Enum.Parse(typeof(TrackerType), typeAsString);
			}
			set
			{
				typeAsString = value.ToString();
			}
		}

		[XmlAttribute("subType")]
		public TrackerSubType TrackerSubType
		{
			get
			{
				// A missing subType attribute reads as Xml instead of failing, unlike TrackerType.
				if (string.IsNullOrEmpty(subTypeAsString))
				{
					return TrackerSubType.Xml;
				}

				return (TrackerSubType)Enum.Parse(typeof(TrackerSubType), subTypeAsString);
			}
			set
			{
				subTypeAsString = value.ToString();
			}
		}

		[XmlElement("ConfigFile")]
		public string ConfigFile;
		[XmlElement("AlignmentFile")]
		public string AlignmentFile;
	}

	public class TrackerXml
	{
		private string typeAsString;
		private string subTypeAsString;

		[XmlAttribute("type")]
		public TrackerType TrackerType
		{
			get
			{
				return (TrackerType)Enum.Parse(typeof(TrackerType), typeAsString);
			}
			set
			{
				typeAsString = value.ToString();
			}
		}

		[XmlAttribute("subType")]
		public TrackerSubType TrackerSubType
		{
			get
			{
				// Same fallback as the dataset subtype: absent means Xml.
				if (string.IsNullOrEmpty(subTypeAsString))
				{
					return TrackerSubType.Xml;
				}

				return (TrackerSubType)Enum.Parse(typeof(TrackerSubType), subTypeAsString);
			}
			set
			{
				subTypeAsString = value.ToString();
			}
		}

		[XmlAttribute("name")]
		public string Name;

		/// <summary>
		/// Repeated TrackableObject elements directly under the tracker element, without a wrapping
		/// element.
		/// </summary>
		[XmlElement("TrackableObject")]
		public List<TrackableObjectXml> TrackableObjects;
	}

	public class TrackableObjectXml
	{
		[XmlAttribute("targetId")]
		public string TargetId;
		[XmlAttribute("dataset")]
		public string Dataset;

		/// <summary>
		/// By XmlSerializer's ShouldSerialize convention, the targetId attribute is left out when
		/// it is null.
		/// </summary>
		public bool ShouldSerializeTargetId()
		{
			return TargetId != null;
		}
	}
}
