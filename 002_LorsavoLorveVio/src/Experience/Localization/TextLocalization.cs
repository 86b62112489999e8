/*
 * Labels the Text on its object with the message of a text id. The login screen's ids are its
 * messages in plain words, shown as they are; the id "Empty" clears the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Localization
{
    public class TextLocalization : MonoBehaviour
    {
        private const string EmptyTextId = "Empty";

        public string TextId { get; private set; }

        public void SetTextId(string textId)
        {
            TextId = textId;
            var label = GetComponent<Text>();
            if (label != null)
            {
                label.text = textId == EmptyTextId ? string.Empty : textId;
            }
        }
    }
}
