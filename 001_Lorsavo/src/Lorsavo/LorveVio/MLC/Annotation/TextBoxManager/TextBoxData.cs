using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Annotation.TextBoxManager
{
    /// <summary>
    /// A text box placed on an annotated screen, stored with the annotation through JsonUtility.
    /// </summary>
    [Serializable]
    public class TextBoxData
    {
        public string Text;
        public Vector2 Position;
    }
}
