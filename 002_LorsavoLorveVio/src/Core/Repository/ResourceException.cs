/*
 * Exception type for failures in resource handling. One constructor appends extra resource
 * information in parentheses after the message, and a static helper throws it from statement-only
 * call sites.
 */
using System;

namespace Lorsavo.LorveVio.Core.Repository
{
    /// <summary>
    /// Thrown on problems in resource handling.
    /// </summary>
    public class ResourceException : Exception
    {
        public ResourceException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates new instance with including resource
        /// position and actual resource that caused error.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="resourceInfo">Resource with line number string.</param>
        public ResourceException(string message, string resourceInfo) : base(
            string.Format("{0} ({1})", message, resourceInfo))
        {
        }

        /// <summary>
        /// This helper always throws and never returns normally. Code after a call to it only runs
        /// if the exception is caught.
        /// </summary>
        public static void Throw(string message)
        {
            throw new ResourceException(message);
        }
    }
}
