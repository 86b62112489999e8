using System;

namespace Lorsavo.LorveVio.Core.IoC
{
    /// <summary>
    /// Marks a field that IoCContainer.Instance.BuildUp fills with the registered service of the
    /// field's type, or with the one registered under Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
