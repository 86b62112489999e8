/*
 * Looks the key up with a single TryGetValue call and returns the caller's fallback (the type's
 * default when none is given) when the key is absent.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Utils.Extensions
{
    public static class IDictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key,
            TValue defaultValue = default(TValue))
        {
            TValue result;
            return dictionary.TryGetValue(key, out result) ? result : defaultValue;
        }
    }
}
