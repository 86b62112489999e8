// Part of the stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return predicate(); } }
    }
}
