/*
 * Declares the abstract gallery, which shows one element at a time. Concrete galleries implement
 * moving between elements by step or by index, and a move lock held by an IGalleryMoveLocker
 * requester. They also implement initialization with an optional finished callback, and reload.
 * The current element is exposed as a RectTransform together with its number and the window size.
 */
namespace Lorsavo.LorveVio.Core.UI.Gallery {
    using System;
    using UnityEngine;
    using Lorsavo.LorveVio.Core.InputController;
    using Lorsavo.LorveVio.Core.UnityUtils;

    /// <summary>
    /// A gallery of elements shown one at a time. Its change notifications are plain delegate
    /// members, so derived galleries raise them.
    /// </summary>
    public abstract class Gallery : MonoBehaviourWithLogger {
        /// <summary>
        /// As a public field, += adds a handler, but = replaces every handler already attached, and
        /// any holder of the gallery can invoke it.
        /// </summary>
        public EventHandler<GalleryEventArgs> CurrentElementWasSet;
        public EventHandler<GalleryEventArgs> CurrentElementChange;

        public abstract RectTransform CurrentElement { get; }
        public abstract int CurrentElementNumber { get; }
        public abstract float WindowWidth { get; }
        public abstract float WindowHeight { get; }
        public abstract TouchInputController TouchInputController { get; }

        public abstract void MoveToPreviousElement();
        public abstract void MoveToNextElement();
        public abstract void MoveToElement(int elementIndex, bool smoothTransition);
        public abstract bool IsMoveLockedBy(IGalleryMoveLocker requester);
        /// <summary>
        /// Returns a bool, so a requester learns whether it got the lock; IsMoveLockedBy and
        /// UnlockMove take the same requester.
        /// </summary>
        public abstract bool LockMove(IGalleryMoveLocker requester);
        public abstract void UnlockMove(IGalleryMoveLocker requester);
        public abstract void Initialize(Action callWhenFinished = null);
        public abstract void Reload();
    }
}
