/*
 * Adds a GetValueOrDefault extension that looks a key up in a Dictionary and falls back to a value
 * the caller supplies.
 */
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Maps
{
    public static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            if (dictionary == null)
                throw new ArgumentNullException(nameof(dictionary));
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // A missing key returns defaultValue, which is default(TValue) when the argument is
            // omitted.
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }
}
