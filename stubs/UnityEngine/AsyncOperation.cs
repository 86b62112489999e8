// Part of the stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    // An operation that finishes later; the engine side (scene loading, asset loading) calls Complete.
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> completedHandlers;

        public AsyncOperation() { allowSceneActivation = true; }

        public bool isDone { get { return done; } }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done) { if (value != null) value(this); }
                else completedHandlers += value;
            }
            remove { completedHandlers -= value; }
        }

        // Marks the operation done and raises completed; for the stand-in's own loaders.
        protected internal void Complete()
        {
            if (done) return;
            done = true;
            progress = 1f;
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            if (handlers != null) handlers(this);
        }
    }
}
