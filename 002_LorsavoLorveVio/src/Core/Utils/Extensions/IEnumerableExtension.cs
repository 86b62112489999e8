/*
 * Returns a sequence's first element, or the type's default when it is empty. Enumeration stops
 * after one item.
 */
using System.Collections;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Utils.Extensions
{
    public static class IEnumerableExtension
    {
        public static T FirstItem<T>(this IEnumerable<T> enumerable)
        {
            foreach (var item in enumerable)
            {
                return item;
            }

            return default(T);
        }
    }
}
