/*
 * Set built on Dictionary keys; every value stored is false, so membership means key presence.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.BasicTypes
{
    /// <summary>
    /// Implement a set from a dictionary.
    /// </summary>
    public class Set<T> : Dictionary<T, bool>
    {
        private const bool defaultVal = false;

        public Set()
        {
        }

        public bool Contains(T item)
        {
            return ContainsKey(item);
        }

        /// <summary>
        /// A duplicate item throws, as Dictionary.Add does.
        /// </summary>
        public void Add(T item)
        {
            Add(item, defaultVal);
        }
    }
}
