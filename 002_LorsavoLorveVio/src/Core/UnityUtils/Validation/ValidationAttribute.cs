using System;
using System.Reflection;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.Validation
{
    /// <summary>
    /// Base of the attributes that check a field of a behaviour; Validate sets IsValid and, on failure, ErrorMessage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class ValidationAttribute : Attribute
    {
        public bool IsValid { get; protected set; }

        public string ErrorMessage { get; protected set; }

        public abstract void Validate(MonoBehaviour behaviour, FieldInfo field);
    }
}
