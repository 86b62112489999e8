namespace Lorsavo.LorveVio.Core.UI.Gallery {
    using System;
    using UnityEngine;
    using Lorsavo.LorveVio.Core.UnityUtils;

    /// <summary>
    /// Provides the elements of a gallery. Initialize calls back once the provider knows its
    /// elements; LoadElement hands an element's object on when it is loaded.
    /// </summary>
    public abstract class GalleryContentProvider : MonoBehaviourWithLogger {
        public abstract int ElementCount { get; }

        public abstract void Initialize(Action callWhenFinished = null);

        public abstract bool ElementLoaded(int elementNumber);

        public abstract void LoadElement(int elementNumber, Action<int, RectTransform> elementLoaded);

        public abstract void Reload();
    }
}
