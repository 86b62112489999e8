/*
 * Checks that a tracking config parsed from XML, together with data set files written beside it,
 * is read and updated through TrackerDatasetAccess. License keys, target names from a data set,
 * the data set list and the tracker that uses a data set are queried, then alignments are saved
 * and read back. Saving an alignment also writes the alignment file and the tracking config under
 * Application.persistentDataPath, which the tests read back to see which data sets and alignment
 * paths were recorded.
 */
using System.IO;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Tracker;
using XmlUtils = Lorsavo.LorveVio.Core.Utils.XmlUtils;
using Lorsavo.LorveVio.Experience.Settings;
using Lorsavo.LorveVio.Experience.Tracker;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Tracker
{
    public class TrackingConfigTests : TrackerFixture
    {
        /// <summary>
        /// One Vuforia data set and two targets, one with an integer id and extended tracking and
        /// one with neither, plus a tracker named Main whose trackable object points at the box
        /// data set by a forward-slash path, while the data set's ConfigFile uses backslashes.
        /// </summary>
        const string ConfigXml =
            "<TrackingConfig activeTracker='0'>" +
            "<LicenseKeys><TrackerKey type='Vuforia' value='key' /></LicenseKeys>" +
            "<Targets><Target id='1' name='Box' extendedTracking='true' /><Target name='Lid' /></Targets>" +
            "<TrackableDataset><Dataset type='Vuforia'><ConfigFile>tracking\\vuforia\\box.xml</ConfigFile><AlignmentFile>tracking/vuforia/box_alignment.xml</AlignmentFile></Dataset></TrackableDataset>" +
            "<Configurations><Tracker type='Vuforia' subType='Xml' name='Main'>" +
            "<TrackableObject targetId='1' dataset='tracking/vuforia/box.xml' /></Tracker></Configurations>" +
            "</TrackingConfig>";

        // Job 50: a tracking config and its alignment load, change and save through TrackerDatasetAccess.
        [Fact]
        public void TrackingConfigAndAlignmentLoadChangeAndSave()
        {
            // Only box.xml is named in the config; other.xml exists only as a file, yet the data
            // set list below expects it.
            WriteFile("tracking/trackingconfig.xml", ConfigXml);
            // Two ImageTargets, so the target ids read from this file are Box then Lid, in file
            // order.
            WriteFile("tracking/vuforia/box.xml", "<QCARConfig><Tracking><ImageTarget name='Box' /><ImageTarget name='Lid' /></Tracking></QCARConfig>");
            WriteFile("tracking/vuforia/other.xml", "<QCARConfig><Tracking /></QCARConfig>");
            TrackingConfigXml config = XmlUtils.DeserializeFromString<TrackingConfigXml>(ConfigXml);
            // The id attribute parses to a number, and a target without one keeps a null TargetId
            // rather than zero.
            Assert.Equal(1, config.Targets[0].TargetId);
            Assert.Null(config.Targets[1].TargetId);

            var access = new TrackerDatasetAccess("tracking/trackingconfig.xml", config, repository);
            Assert.Equal("key", access.GetLicenseKey(TrackerType.Vuforia));
            Assert.Equal(new[] { "Box", "Lid" }, access.GetTargetIds(TrackerType.Vuforia, "tracking/vuforia/box.xml").ToArray());
            // With true, both files under tracking/vuforia are expected, including other.xml,
            // which the config does not mention.
            Assert.Equal(new[] { "tracking/vuforia/box.xml", "tracking/vuforia/other.xml" }, access.GetDatasetList(TrackerType.Vuforia, true).ToArray());
            // The Main tracker is found through its TrackableObject's dataset path.
            Assert.Equal("Main", access.GetTrackerXmlForDataset("tracking/vuforia/box.xml").Name);

            var pose = new PosRotScale { Pos = new Vector3(1, 2, 3), Rot = Quaternion.identity, Scale = Vector3.one };
            // The box data set already names box_alignment.xml, so this alignment goes there;
            // other.xml has no Dataset entry yet.
            access.SaveAlignment(TrackerType.Vuforia, "tracking/vuforia/box.xml", new AlignmentXml { TargetId = "Box", MapsToTarget = "Box label", ReferencePose = pose });
            access.SaveAlignment(TrackerType.Vuforia, "tracking/vuforia/other.xml", new AlignmentXml { TargetId = "Other", MapsToTarget = "Other", ReferencePose = pose });

            Assert.Equal("Box label", access.GetAlignmentXml("tracking/vuforia/box.xml", "Box").MapsToTarget);
            // GetFirstAlignmentXml takes no target id; other.xml holds just the one alignment
            // saved above.
            Assert.Equal(new Vector3(1, 2, 3), access.GetFirstAlignmentXml("tracking/vuforia/other.xml").ReferencePose.Pos);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "tracking/vuforia/box_alignment.xml")));

            // Saving also rewrote the tracking config in persistent data, and reading it back
            // shows what was recorded.
            TrackingConfigXml saved = XmlUtils.DeserializeFromString<TrackingConfigXml>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "tracking/trackingconfig.xml")));
            // Two data sets: the box entry with the backslash path is matched rather than
            // duplicated, and other.xml was added.
            Assert.Equal(2, saved.Datasets.Count);
            Assert.Equal(1, saved.Targets[0].TargetId);
            // A data set added on save gets an alignment file named by appending _alignment.xml to
            // the full data set path, extension included.
            Assert.Equal("tracking/vuforia/other.xml_alignment.xml", saved.GetDataset("tracking/vuforia/other.xml").AlignmentFile);
        }

        // A configured data set without an alignment file gets one at its first saved alignment.
        [Fact]
        public void SavingAnAlignmentGivesAConfiguredDatasetWithoutOneItsAlignmentFile()
        {
            // Removing the AlignmentFile element leaves the box data set configured but without an
            // alignment path.
            TrackingConfigXml config = XmlUtils.DeserializeFromString<TrackingConfigXml>(ConfigXml.Replace("<AlignmentFile>tracking/vuforia/box_alignment.xml</AlignmentFile>", ""));
            var access = new TrackerDatasetAccess("tracking/trackingconfig.xml", config, repository);
            var pose = new PosRotScale { Pos = new Vector3(1, 2, 3), Rot = Quaternion.identity, Scale = Vector3.one };
            access.SaveAlignment(TrackerType.Vuforia, "tracking/vuforia/box.xml", new AlignmentXml { TargetId = "Box", MapsToTarget = "Box", ReferencePose = pose });

            Assert.Equal(new Vector3(1, 2, 3), access.GetAlignmentXml("tracking/vuforia/box.xml", "Box").ReferencePose.Pos);
            // The new file follows the appended-suffix naming, box.xml_alignment.xml, not the
            // box_alignment.xml the full config uses.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "tracking/vuforia/box.xml_alignment.xml")));
        }
    }
}
