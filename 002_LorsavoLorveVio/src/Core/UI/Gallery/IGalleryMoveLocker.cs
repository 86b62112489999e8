namespace Lorsavo.LorveVio.Core.UI.Gallery {
    /// <summary>
    /// Holds a gallery's move lock; told when the gallery takes the lock back.
    /// </summary>
    public interface IGalleryMoveLocker {
        void OnForcedUnlock(Gallery gallery);
    }
}
