using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC.Parameters
{
    /// <summary>
    /// Holds the parameters by name and raises a name's change event when its value is set. An event can be
    /// subscribed before the parameter exists.
    /// </summary>
    public class ParameterManager
    {
        private readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
        private readonly Dictionary<string, ParameterEvent> events = new Dictionary<string, ParameterEvent>();

        public ParameterEvent GetEvent(string id)
        {
            ParameterEvent parameterEvent;
            if (!events.TryGetValue(id, out parameterEvent))
            {
                parameterEvent = new ParameterEvent();
                events[id] = parameterEvent;
            }
            return parameterEvent;
        }

        public void SetValue(string id, object value)
        {
            Parameter parameter;
            if (!parameters.TryGetValue(id, out parameter))
            {
                parameter = new Parameter(id);
                parameters[id] = parameter;
            }
            parameter.Value = value;
            GetEvent(id).Raise(this, parameter);
        }
    }
}
