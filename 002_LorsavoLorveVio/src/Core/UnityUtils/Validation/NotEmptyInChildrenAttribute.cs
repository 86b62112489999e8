/*
 * Validates a marked field by searching the behaviour's GameObject and its children for a
 * component of the field's type.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.Validation
{
    public class NotEmptyInChildrenAttribute : ValidationAttribute
    {
        public override void Validate(MonoBehaviour behaviour, FieldInfo field)
        {
            // The field's value is never read. Unity's GetComponentInChildren only returns
            // components on active GameObjects.
            IsValid = !field.IsDefined(typeof(NotEmptyInChildrenAttribute), false) || (behaviour.GetComponentInChildren(field.FieldType) != null);

            if (!IsValid)
            {
                ErrorMessage = String.Format("Missing reference '{1}' in any children for the field '{2}'.", behaviour.GetType(), field.FieldType, field.Name);
            }
        }
    }
}
