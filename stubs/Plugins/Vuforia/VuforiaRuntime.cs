// Part of the stand-in for the Vuforia AR camera SDK. Initialization succeeds at once (there is no
// device or licence service to ask); the error callbacks are kept but never called.
using System;
using System.Collections.Generic;

namespace Vuforia
{
    public class VuforiaRuntime
    {
        static VuforiaRuntime instance;

        readonly List<Action<VuforiaUnity.InitError>> errorCallbacks = new List<Action<VuforiaUnity.InitError>>();

        public static VuforiaRuntime Instance { get { return instance ?? (instance = new VuforiaRuntime()); } }

        public bool HasInitialized { get; private set; }

        public void InitVuforia()
        {
            HasInitialized = true;
        }

        public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback)
        {
            errorCallbacks.Add(callback);
        }

        public void UnregisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback)
        {
            errorCallbacks.Remove(callback);
        }
    }
}
