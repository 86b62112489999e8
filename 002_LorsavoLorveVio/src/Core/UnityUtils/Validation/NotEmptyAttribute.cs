/*
 * Passes unless this attribute is on the field and the field's value on the given behaviour is
 * null; in that case it records an error message naming the field.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.Validation
{
    public class NotEmptyAttribute: ValidationAttribute
    {
        public override void Validate(MonoBehaviour behaviour, FieldInfo field)
        {
            IsValid = !field.IsDefined(typeof(NotEmptyAttribute), false) || (field.GetValue(behaviour) != null);

            if (!IsValid)
            {
                ErrorMessage = String.Format("Missing reference '{0}' for the field '{1}'.", field.FieldType, field.Name);
            }
        }
    }
}
