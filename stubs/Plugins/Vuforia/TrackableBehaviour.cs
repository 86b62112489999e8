// Part of the stand-in for the Vuforia AR camera SDK. There is no camera: the host or a test
// moves a target between found and lost with SetStatus, and the registered handlers are told as Vuforia tells them.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NO_POSE,
            LIMITED,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED,
            UNKNOWN,
            UNDEFINED
        }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public Trackable Trackable { get; internal set; }

        public string TrackableName { get { return Trackable == null ? null : Trackable.Name; } }

        public Status CurrentStatus { get; private set; } = Status.NO_POSE;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            handlers.Add(handler);
        }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            return handlers.Remove(handler);
        }

        // Host side: the target's new tracking state.
        public void SetStatus(Status status)
        {
            Status previous = CurrentStatus;
            CurrentStatus = status;
            foreach (ITrackableEventHandler handler in handlers.ToArray())
            {
                handler.OnTrackableStateChanged(previous, status);
            }
        }
    }
}
