/*
 * Shows one row pairing a target with its dataset and reports its remove button through
 * RemoveButtonEvent, which carries the index set by SetElement. That index is not updated here if
 * other rows are removed.
 */
using System;
using System.IO;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class TrackerConfigElement : MonoBehaviourWithLogger
    {
        [SerializeField]
        private Text targetIdText;

        [SerializeField]
        private Text targetNameText;

        [SerializeField]
        private Text datasetText;

        [SerializeField]
        private Button removeButton;

        private int elementIndex;

        public event Action<int> RemoveButtonEvent;
        
        public void SetElement(int index, string targetId, string targetName, string datasetFile)
        {
            this.elementIndex = index;
            this.targetIdText.text = targetId;
            this.targetNameText.text = targetName;
            // Only the file name is shown, so "sets/box.xml" displays as "box.xml".
            this.datasetText.text = Path.GetFileName(datasetFile);
        }

        #region Unity

        private void OnEnable()
        {
            removeButton.onClick.AddListener(HandleButtonEvent);
        }

        private void OnDisable()
        {
            removeButton.onClick.RemoveListener(HandleButtonEvent);
        }

        #endregion

        #region private methods

        private void HandleButtonEvent()
        {
            // The local copy prevents a null call if the last subscriber detaches between the
            // check and the invocation.
            var changed = RemoveButtonEvent;
            if (changed != null)
            {
                changed(elementIndex);
            }
        }

        #endregion
    }
}
