/*
 * Logs by name the render callbacks Unity sends to this object, to compare when camera callbacks
 * and the per-object OnWillRenderObject fire.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Project
{
    public class RenderEventTest : MonoBehaviourWithLogger
    {
        void OnPreCull()
        {
            Log.Debug("OnPreCull");
        }

        void OnPreRender()
        {
            Log.Debug("OnPreRender");
        }

        void OnWillRenderObject()
        {
            Log.Debug("OnPreRender");
        }

        void OnPostRender()
        {
            Log.Debug("OnPostRender");
        }
    }
}
