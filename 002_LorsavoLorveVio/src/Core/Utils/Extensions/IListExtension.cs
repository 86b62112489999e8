/*
 * Helpers for non-generic lists: joining the items into one string, and appending one list's items
 * onto another.
 */
using System.Collections;

namespace Lorsavo.LorveVio.Core.Utils.Extensions
{
    public static class IListExtension
    {
        public static string Join(this IList list, string separator)
        {
            string outString = string.Empty;

            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    outString = outString + separator;
                }

                // A null item adds nothing, so [1, null, 3] joined with "," gives "1,,3".
                outString = outString + list[i];
            }

            return outString;
        }

        /// <summary>
        /// Adds to originalList in place and returns that same list.
        /// </summary>
        public static IList Concat(this IList originalList, IList list)
        {
            foreach (var item in list)
            {
                originalList.Add(item);
            }

            return originalList;
        }
    }
}
