// Part of the stand-in for the Unity engine.
using System.Collections;

namespace UnityEngine
{
    // As in Unity, an enumerator that keeps yielding null (one frame) while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
