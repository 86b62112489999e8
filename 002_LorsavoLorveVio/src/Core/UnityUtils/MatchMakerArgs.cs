/*
 * Event data carrying the object that MatchMaker added or removed when it raises its handlers.
 */
using System;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public class MatchMakerArgs : EventArgs
    {
        public MatchMakerArgs(object obj)
        {
            Object = obj;
        }

        public object Object { get; private set; }
    }
}
