// Part of the stand-in for the Vuforia AR camera SDK.
using System;
using System.Collections.Generic;

namespace Vuforia
{
    public class TrackerManager
    {
        static TrackerManager instance;

        readonly Dictionary<Type, Tracker> trackers = new Dictionary<Type, Tracker>();
        readonly StateManager stateManager = new StateManager();

        public static TrackerManager Instance { get { return instance ?? (instance = new TrackerManager()); } }

        public StateManager GetStateManager()
        {
            return stateManager;
        }

        public T GetTracker<T>() where T : Tracker
        {
            Tracker tracker;
            return trackers.TryGetValue(typeof(T), out tracker) ? (T)tracker : null;
        }

        // As the SDK: no tracker before Vuforia is initialized.
        public T InitTracker<T>() where T : Tracker
        {
            if (!VuforiaRuntime.Instance.HasInitialized)
            {
                return null;
            }
            if (!trackers.ContainsKey(typeof(T)))
            {
                trackers[typeof(T)] = (T)Activator.CreateInstance(typeof(T), true);
            }
            return (T)trackers[typeof(T)];
        }

        public bool DeinitTracker<T>() where T : Tracker
        {
            return trackers.Remove(typeof(T));
        }
    }
}
