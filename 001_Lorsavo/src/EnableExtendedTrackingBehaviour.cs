/*
 * For each listed scene id, starts extended tracking on the VuforiaTracker inside a MetaTracker
 * whenever that scene becomes visible. Start injects dependencies only if the IoC container
 * exists. It then handles the app at once if already loaded, or waits for its load event. The load
 * handler subscribes to each scene's visibility event and also acts right away if that scene is
 * already active.
 */
using UnityEngine;

using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.MLC;

/// <summary>
/// This hot fix will do the following:
/// - If Meta Tracker is used, the Vuforia Tracker will start extended tracking for every object (overrules project settings)
/// - Can be configured to apply only to special scenes
/// </summary>
public class EnableExtendedTrackingBehaviour : MonoBehaviour
{
    [Inject]
    protected ILorveVioSetup mls;

    [Inject]
    protected ITracker tracker;

    [SerializeField]
    private string[] sceneIds;

    void Start ()
    {
	    // Without an initialized container, the fields stay null and nothing is subscribed.
	    if (IoCContainer.IsInitialized)
        {
            IoCContainer.Instance.BuildUp(this);

            if (mls.LorveVioApp != null)
            {
                this.LorveVioAppLoadedEvent(null, null);
            }
            else
            {
                mls.LorveVioAppLoadedEvent += LorveVioAppLoadedEvent;
            }
        }
    }

    private void LorveVioAppLoadedEvent(object sender, System.EventArgs e)
    {
        foreach (var sceneId in sceneIds)
        {
            Scene scene = mls.LorveVioApp.Scenes.Get(sceneId);

            if (scene != null)
            {
                scene.SceneVisibleEvent += SceneVisible;
            }

            // A visibility event raised earlier would be missed, so an already active scene is
            // handled immediately; the id must match exactly, including case.
            if (mls.LorveVioApp.ActiveScene != null && mls.LorveVioApp.ActiveScene.Id.Equals(sceneId, System.StringComparison.Ordinal))
            {
                this.SceneVisible(null, null);
            }
        }
    }

    private void SceneVisible(object sender, SceneEventArgs e)
    {
        MetaTracker metaTracker = tracker as MetaTracker;

        if (metaTracker != null)
        {
            VuforiaTracker vuforiaTracker = metaTracker.CurrentTracker as VuforiaTracker;

            // The IsExtendedTracking check stops repeated visibility events from starting it
            // again.
            if (vuforiaTracker != null && !vuforiaTracker.IsExtendedTracking)
            {
                Debug.Log("Trying to start Vuforia Extended Tracking");
                vuforiaTracker.StartExtendedTracking();
            }
        }
    }
    private void OnDestroy()
    {
        // Without a container nothing was subscribed; before the app loaded only its load event was.
        if (mls == null)
        {
            return;
        }
        mls.LorveVioAppLoadedEvent -= LorveVioAppLoadedEvent;
        if (mls.LorveVioApp == null)
        {
            return;
        }

        foreach (var sceneId in sceneIds)
        {
            Scene scene = mls.LorveVioApp.Scenes.Get(sceneId);

            if (scene != null)
            {
                scene.SceneVisibleEvent -= SceneVisible;
            }
        }
    }
}
