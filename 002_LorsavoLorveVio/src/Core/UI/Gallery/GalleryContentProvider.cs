namespace Lorsavo.LorveVio.Core.UI.Gallery {
    using System;
    using UnityEngine;
    using Lorsavo.LorveVio.Core.UnityUtils;

    /// <summary>
    /// Provides the elements of a gallery: here the element objects set on it, each handed out
    /// when it is asked for. Initialize calls back at once, as its elements are there.
    /// </summary>
    public class GalleryContentProvider : MonoBehaviourWithLogger {
        [SerializeField]
        private RectTransform[] elements = new RectTransform[0];

        public virtual int ElementCount {
            get {
                return elements.Length;
            }
        }

        public virtual void Initialize(Action callWhenFinished = null) {
            if(callWhenFinished != null) {
                callWhenFinished();
            }
        }

        public virtual bool ElementLoaded(int elementNumber) {
            return elementNumber >= 0 && elementNumber < elements.Length && elements[elementNumber] != null;
        }

        public virtual void LoadElement(int elementNumber, Action<int, RectTransform> elementLoaded) {
            if(ElementLoaded(elementNumber)) {
                elementLoaded(elementNumber, elements[elementNumber]);
            }
        }

        public virtual void Reload() {
        }
    }
}
