/*
 * Logs the camera render callbacks this object receives, with names and the frame count, so their
 * order within one frame can be read from the log.
 */
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Project
{
    public class CameraRenderTest : MonoBehaviourWithLogger
    {
        void OnPreCull ()
        {
            // Both name arguments print the same text, because the camera is fetched from this
            // same GameObject and a component's name is its GameObject's name.
            Log.DebugFormat ("OnPreCull: {0} at: {1} Frame: {2}", GetComponent<UnityEngine.Camera>().name, name,UnityEngine.Time.frameCount);
        }

        void OnPreRender ()
        {
            Log.DebugFormat ("OnPreRender: {0} at: {1} Frame: {2}", GetComponent<UnityEngine.Camera>().name, name, UnityEngine.Time.frameCount);
        }
        void OnPostRender ()
        {
            Log.DebugFormat ("OnPostRender: {0} at: {1} Frame: {2}",GetComponent<UnityEngine.Camera>().name, name, UnityEngine.Time.frameCount);
        }

        void OnRenderObject ()
        {
            Log.DebugFormat ("OnRenderObject: {0} at: {1} Frame: {2}", GetComponent<UnityEngine.Camera> ().name, name, UnityEngine.Time.frameCount);
        }
    }
}
