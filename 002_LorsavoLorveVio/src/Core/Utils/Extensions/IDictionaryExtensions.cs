/*
 * Looks the key up with a single TryGetValue call and returns the caller's fallback when the key
 * is absent.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Utils.Extensions
{
    public static class IDictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key,
            TValue defaultValue)
        {
            TValue result;
            return dictionary.TryGetValue(key, out result) ? result : defaultValue;
        }
    }
}
