/*
 * Labels a text with the text of a localization key. Only the key is kept here: the lookup comes
 * with the login path.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Localization
{
    public class TextLocalization : MonoBehaviour
    {
        public string TextId { get; private set; }

        public void SetTextId(string textId)
        {
            TextId = textId;
        }
    }
}
