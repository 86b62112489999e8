// Stand-in for the Kender.uGUI ComboBox plug-in: a drop-down list of captions with a selected index;
// selecting an item (SelectItem, as a user's pick does) calls OnItemSelected; a negative index names no item and
// selects nothing.
// ClearItems replaces the array, so an array read before still holds the old entries.
using System.Collections.Generic;
using UnityEngine;

namespace Kender.uGUI
{
    public class ComboBox : MonoBehaviour
    {
        public ComboBoxItem[] Items = new ComboBoxItem[0];

        public int SelectedIndex;

        public int ItemsToDisplay;

        public void ClearItems()
        {
            Items = new ComboBoxItem[0];
            SelectedIndex = 0;
        }

        public void AddItems(params object[] list)
        {
            var items = new List<ComboBoxItem>(Items);
            foreach (object item in list)
            {
                items.Add(item as ComboBoxItem ?? new ComboBoxItem(item.ToString()));
            }
            Items = items.ToArray();
        }

        public System.Action<int> OnItemSelected;

        public bool Interactable = true;

        public void SelectItem(int index)
        {
            if (index < 0)
            {
                return;
            }
            SelectedIndex = index;
            if (OnItemSelected != null)
            {
                OnItemSelected(index);
            }
        }
    }
}
