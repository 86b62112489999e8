/*
 * Holds the change event of one parameter name; Raise passes the set parameter to every
 * subscriber, wrapped in new event args.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Parameters
{
    /// <summary>
    /// The change event of one parameter name.
    /// </summary>
    public class ParameterEvent
    {
        public event EventHandler<ParameterChangedEventArgs> ParameterChangedEvent;

        internal void Raise(object sender, IParameter parameter)
        {
            // Copying the delegate first means the null check and the call use the same subscriber
            // list.
            var handler = ParameterChangedEvent;
            if (handler != null)
            {
                handler(sender, new ParameterChangedEventArgs(parameter));
            }
        }
    }
}
