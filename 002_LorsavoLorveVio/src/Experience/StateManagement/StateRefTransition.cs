/*
 * Plain serializable data: a source state, a target state and an integer priority.
 */
using System;

namespace Lorsavo.LorveVio.Experience.StateManagement
{
    [Serializable]
    public class StateRefTransition
    {
        public StateRef stateFrom;
        public StateRef stateTo;
        public int prio;
    }
}
