/*
 * Shows one dataset target as a list row with a combo box of target names and an alignment button.
 * SetElement stores the target id, its current mapping and the shared name list, and OnEnable
 * reads these stored values, so SetElement has to run before the object is enabled. OnEnable then
 * waits for the combo box to become active, fills it with trimmed names and preselects the mapped
 * one. Pressing the button raises AlignmentButtonEvent with the id and the chosen full name.
 */
using UnityEngine;
using UnityEngine.UI;
using Kender.uGUI;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using IoC = Lorsavo.LorveVio.Core.IoC.IoCContainer;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class TrackableDatasetElement : Core.UnityUtils.MonoBehaviourWithLogger
    {
        [SerializeField]
        private Text targetIdText;

        [SerializeField]
        private ComboBox mapsToTargetCombobox;

        [SerializeField]
        private Button alignmentButton;

        private string targetId;
        private string selectedTarget;
        private List<string> targetNames;

        public event Action<string, string> AlignmentButtonEvent;

        /// <summary>
        /// The index argument is not stored. Only the three values are kept for OnEnable and the
        /// button handler.
        /// </summary>
        public void SetElement(int index, string targetId, string selectedTarget, List<string> targetNames)
        {

            this.targetId = targetId;
            this.selectedTarget = selectedTarget;
            this.targetNames = targetNames;
        }

        private void OnEnable()
        {
            targetIdText.text = targetId.ToString();
            StartCoroutine(InitializeComboBoxAsync());
            // This pairs with RemoveListener in OnDisable, so repeated enable and disable cycles
            // do not stack handlers.
            alignmentButton.onClick.AddListener(HandleAlignmentButton);
        }

        private void OnDisable()
        {
            alignmentButton.onClick.RemoveListener(HandleAlignmentButton);
        }


        private IEnumerator InitializeComboBoxAsync()
        {
            // wait for activeness of the behaviour
            while (!mapsToTargetCombobox.isActiveAndEnabled)
            {
                yield return null;
            }

            // Trimming keeps every position the same as in targetNames, and HandleAlignmentButton
            // relies on that when it maps the selected index back to a name.
            var items = targetNames.ConvertAll(t => t.TrimToLength(28, "..."));
            var itemsArray = items.ToArray();
            mapsToTargetCombobox.ClearItems();
            mapsToTargetCombobox.AddItems(itemsArray);

            var selectedIndex = targetNames.IndexOf(selectedTarget);
            // For example, a null selectedTarget (no alignment found) gives -1, so the first name
            // is preselected and the label is marked.
            if(selectedIndex == -1)
            {
                selectedIndex = 0;
                targetIdText.text += " (not aligned)";
            }
            mapsToTargetCombobox.SelectItem(selectedIndex);
        }

        private void HandleAlignmentButton()
        {
            // Indexing the untrimmed list returns the full name, even though the combo box shows
            // text cut to 28 characters.
            var selectedTargetName = targetNames[mapsToTargetCombobox.SelectedIndex];
            if (AlignmentButtonEvent != null)
            {
                AlignmentButtonEvent(targetId, selectedTargetName);
            }
        }
    }
}
