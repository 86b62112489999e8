// Part of the stand-in for the Vuforia AR camera SDK.
using System.Collections.Generic;

namespace Vuforia
{
    public class ObjectTracker : Tracker
    {
        readonly List<DataSet> dataSets = new List<DataSet>();

        public override bool Start()
        {
            IsActive = true;
            return true;
        }

        public override void Stop()
        {
            IsActive = false;
        }

        public DataSet CreateDataSet()
        {
            var dataSet = new DataSet();
            dataSets.Add(dataSet);
            return dataSet;
        }

        public bool ActivateDataSet(DataSet dataSet)
        {
            dataSet.IsActive = dataSets.Contains(dataSet);
            return dataSet.IsActive;
        }

        public bool DestroyAllDataSets(bool destroyTrackables)
        {
            foreach (DataSet dataSet in dataSets)
            {
                dataSet.Destroy(destroyTrackables);
            }
            dataSets.Clear();
            return true;
        }
    }
}
