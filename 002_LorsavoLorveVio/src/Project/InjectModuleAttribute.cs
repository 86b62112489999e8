using System;

namespace Lorsavo.LorveVio.Project
{
    /// <summary>
    /// Marks a field of a <see cref="MonoBehaviourWithModules"/> that gets the scene's module of the
    /// field's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectModuleAttribute : Attribute
    {
    }
}
