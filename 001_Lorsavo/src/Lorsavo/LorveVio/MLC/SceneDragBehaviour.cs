/*
 * Forwards drag gestures to DragEvent subscribers. One DragEventArgs instance is reused and its
 * data overwritten on every drag, so handlers must copy any data they keep beyond the call.
 */
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.UnityUtils;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.MLC
{
    public class SceneDragBehaviour : MonoBehaviourWithLogger , IDragGestureHandler
    {

        public event EventHandler<DragEventArgs> DragEvent;
        private DragEventArgs dragEventArgs;
        
        public SceneDragBehaviour()
        {
            dragEventArgs = new DragEventArgs();
        }


        public void OnDrag(DragEventData eventData)
        {

            // The delegate is copied to a local, so the null check and the call use the same
            // value.
            EventHandler<DragEventArgs> ev = DragEvent;
            if (ev != null)
            {
                dragEventArgs.DragEventData = eventData;
                ev(this, dragEventArgs);
            }
        }

    }

}
