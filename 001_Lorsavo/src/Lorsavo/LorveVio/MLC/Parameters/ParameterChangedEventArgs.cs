/*
 * Carries the parameter whose value was just set to the handlers of its change event.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Parameters
{
    public class ParameterChangedEventArgs : EventArgs
    {
        public ParameterChangedEventArgs(IParameter newValue)
        {
            NewValue = newValue;
        }

        public IParameter NewValue { get; private set; }
    }
}
