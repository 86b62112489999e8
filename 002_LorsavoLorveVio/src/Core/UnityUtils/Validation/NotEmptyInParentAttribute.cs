/*
 * Validates a marked field by searching the behaviour's GameObject and its parents for a component
 * of the field's type.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.Validation
{
    public class NotEmptyInParentAttribute : ValidationAttribute
    {
        public override void Validate(MonoBehaviour behaviour, FieldInfo field)
        {
            // The field's own value is never read, so assigning a reference does not by itself
            // make the field pass.
            IsValid = !field.IsDefined(typeof(NotEmptyInParentAttribute), false) || (behaviour.GetComponentInParent(field.FieldType) != null);

            if (!IsValid)
            {
                ErrorMessage = String.Format("Missing reference '{1}' in any parent for the field '{2}'.", behaviour.GetType(), field.FieldType, field.Name);
            }
        }
    }
}
