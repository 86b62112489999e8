// Part of the stand-in for the Vuforia AR camera SDK.
using UnityEngine;

namespace Vuforia
{
    public class StateManager
    {
        public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObjects = true)
        {
            foreach (TrackableBehaviour behaviour in Object.FindObjectsOfType<TrackableBehaviour>())
            {
                if (behaviour.Trackable == trackable)
                {
                    Object.Destroy(destroyGameObjects ? (Object)behaviour.gameObject : behaviour);
                }
            }
        }
    }
}
