using System.IO;
using System.Linq;
using System.Reflection;
using Kender.uGUI;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Experience.Settings;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.SettingsWindows
{
    /// <summary>
    /// The running app's tracker manager on a tracking config with the sample's fake tracker and a
    /// Vuforia tracker over a data set of two image targets, the first one aligned, beside a
    /// data set of one target in no tracker.
    /// </summary>
    public abstract class TrackingTest : SettingsWindowTest
    {
        protected const string Dataset = "tracking/vuforia/box.xml";

        protected TrackerManager manager;
        protected MetaTracker meta;
        protected int initialized;

        protected void StartTracking()
        {
            Directory.CreateDirectory(Repo("tracking/vuforia"));
            File.WriteAllText(Repo("tracking/TrackingConfig.xml"),
                "<TrackingConfig activeTracker='0'><LicenseKeys /><Targets><Target name='Box' /><Target name='Lid' /></Targets>" +
                "<TrackableDataset><Dataset type='Vuforia'><ConfigFile>" + Dataset + "</ConfigFile><AlignmentFile>tracking/vuforia/box_alignment.xml</AlignmentFile></Dataset></TrackableDataset>" +
                "<Configurations><Tracker type='Fake' name='Snapshots'><TrackableObject targetId='1' dataset='snapshots/snapshots.xml' /></Tracker>" +
                "<Tracker type='Vuforia' name='Box'><TrackableObject targetId='1' dataset='" + Dataset + "' /></Tracker></Configurations></TrackingConfig>");
            File.WriteAllText(Repo(Dataset), "<QCARConfig><Tracking><ImageTarget name='front' size='1 1' /><ImageTarget name='back' size='1 1' /></Tracking></QCARConfig>");
            File.WriteAllText(Repo("tracking/vuforia/other.xml"), "<QCARConfig><Tracking><ImageTarget name='x' size='1 1' /></Tracking></QCARConfig>");
            File.WriteAllText(Repo("tracking/vuforia/box_alignment.xml"),
                "<AlignmentConfig><Alignment targetId='front' mapsToTarget='Box'><ReferencePose><pos x='1' y='0' z='0' /></ReferencePose></Alignment></AlignmentConfig>");
            // The Vuforia tracker is a process-wide singleton: each test starts from a fresh one.
            typeof(VuforiaTracker).GetField("vuforiaTracker", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Start("apps/two-scenes.xml");
            manager = IoCContainer.Instance.Resolve<TrackerManager>();
            meta = (MetaTracker)IoCContainer.Instance.Resolve<ITracker>();
            manager.TrackerInitializedEvent += (s, e) => initialized++;
        }

        public override void Dispose()
        {
            if (meta != null && meta.CurrentTracker != null) meta.CurrentTracker.Deinitialize();
            base.Dispose();
        }
    }
}
