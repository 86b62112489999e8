/*
 * Describes the XML shape of an alignment file: a root AlignmentConfig holding repeated Alignment
 * elements, each mapping a targetId onto a named target with its reference pose.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Utils.Extensions;

namespace Lorsavo.LorveVio.Experience.Tracker
{
	[XmlRoot("AlignmentConfig")]
	public class AlignmentConfigXml
	{
		[XmlElement("Alignment")]
		public List<AlignmentXml> Alignments;
	}

	public class AlignmentXml
	{
		[XmlAttribute("targetId")]
		public string TargetId;
		[XmlAttribute("mapsToTarget")]
		public string MapsToTarget;

		[XmlElement("ReferencePose")]
		public PosRotScale ReferencePose;
	}
}
