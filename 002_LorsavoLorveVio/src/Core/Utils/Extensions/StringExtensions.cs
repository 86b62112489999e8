/*
 * Small string transforms that each return a new string, or the input itself when there is nothing
 * to change.
 */
using System.Text;

namespace Lorsavo.LorveVio.Core.Utils.Extensions
{
    public static class StringExtensions
    {
        public static string ReplaceLastOccurrence(this string stringValue, string oldValue, string newValue)
        {
            // Only the final match is replaced. For example, "a.b.c" with "." replaced by "-"
            // gives "a.b-c".
            int place = stringValue.LastIndexOf(oldValue);

            if (place == -1)
            {
                return stringValue;
            }

            return stringValue.Substring(0, place) + newValue + stringValue.Substring(place + oldValue.Length);
        }

        public static string TrimToLength(this string stringValue, int length, string appendPrefix = null)
        {
            // Strings shorter than length come back as they are. A string of exactly length still
            // gets the suffix, so "abc" with 3 and "..." gives "abc...".
            if (stringValue.Length < length)
            {
                return stringValue;
            }

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(stringValue.Substring(0, length));

            if (appendPrefix != null)
            {
                stringBuilder.Append(appendPrefix);
            }

            return stringBuilder.ToString();
        }

        public static string UppercaseFirst(this string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return stringValue;
            }

            return char.ToUpper(stringValue[0]) + stringValue.Substring(1);
        }

        public static string SanitizeAlphaNum(this string str)
        {
            string sequence = string.Empty;
            // char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII, so
            // "Café-2!" gives "Café2".
            for (int index = 0; str.Length > index; index++)
            {
                if (char.IsLetterOrDigit(str[index]))
                {
                    sequence = sequence + str[index];
                }
            }
            return sequence;
        }
    }
}
