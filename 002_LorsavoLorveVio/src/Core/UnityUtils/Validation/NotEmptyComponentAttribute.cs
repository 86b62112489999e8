/*
 * Validates a marked field that may stay empty when the behaviour's own GameObject carries a
 * component of the field's type.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.Validation
{
    public class NotEmptyComponentAttribute : ValidationAttribute
    {
        public override void Validate(MonoBehaviour behaviour, FieldInfo field)
        {
            // Fields without this attribute always pass. A null field passes only when
            // GetComponent finds a match.
            IsValid = !field.IsDefined(typeof(NotEmptyComponentAttribute), false) || ((field.GetValue(behaviour) != null) || (behaviour.GetComponent(field.FieldType) != null));

            if (!IsValid)
            {
                ErrorMessage = String.Format("Missing reference '{0}' for the field '{1}'.", field.FieldType, field.Name);
            }
        }
    }
}
