/*
 * Exception for a failed validation, with a static Throw helper that builds one carrying the given
 * message and throws it.
 */
using System;

namespace Lorsavo.LorveVio.Core.UnityUtils.Validation
{
    public class ValidationException : Exception
    {
        public ValidationException(string message): base(message)
        {
        }

        public static void Throw(string message)
        {
            throw new ValidationException(message);
        }
    }
}
