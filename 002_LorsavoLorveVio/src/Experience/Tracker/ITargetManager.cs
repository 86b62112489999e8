using System;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    /// <summary>
    /// Tells whether a target is active, activates the target behaviours of the found target, and
    /// reports target activity changes.
    /// </summary>
    public interface ITargetManager
    {
        event EventHandler<EventArgs> TargetActiveEvent;
        event EventHandler<EventArgs> TargetInactiveEvent;
        event EventHandler<TargetObserverArgs> TargetObserverEvent;

        bool IsTargetActive { get; }

        void RegisterTarget(TargetBehaviour targetBehaviour);
        void UnregisterTarget(TargetBehaviour targetBehaviour);
    }
}
