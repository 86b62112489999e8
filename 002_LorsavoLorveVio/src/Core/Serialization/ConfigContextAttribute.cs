using System;

namespace Lorsavo.LorveVio.Core.Serialization
{

    /// <summary>
    /// This attribute allows to use custom context for configs.
    /// </summary>
    public class ConfigContextAttribute : Attribute
    {
    }
}
