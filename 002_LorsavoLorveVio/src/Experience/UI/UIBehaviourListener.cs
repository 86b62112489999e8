/*
 * Turns Unity's rect dimension callback into a DimensionChangeEvent that carries the
 * RectTransform's sizeDelta, in edit mode as well as play mode. Components such as
 * RectTransformFitter use it to follow this element's size.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using System;
using UnityEngine;


namespace Lorsavo.LorveVio.Experience.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class UIBehaviourListener : MonoBehaviourWithLogger
    {
        private RectTransform rectTransformInternal;
        /// <summary>
        /// A single args instance is reused for every raise.
        /// </summary>
        private UIBehaviourEventArgs behaviourArgs = new UIBehaviourEventArgs();

        public EventHandler<UIBehaviourEventArgs> DimensionChangeEvent;


        public RectTransform RectTransform
        {
            get
            {
                // Looked up on first access and cached.
                if (this.rectTransformInternal == null)
                {
                    this.rectTransformInternal = GetComponent<RectTransform>();
                }

                return this.rectTransformInternal;
            }
        }


        private void OnRectTransformDimensionsChange()
        {
            this.behaviourArgs.Dimension = RectTransform.sizeDelta;

            var changeEvent = this.DimensionChangeEvent;
            if (changeEvent != null)
            {
                changeEvent(this, this.behaviourArgs);
            }
        }
    }
}
