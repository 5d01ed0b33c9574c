/*
 * Adds an entry only when its key is absent, keeping any existing value rather than throwing on a
 * duplicate key as Dictionary.Add does.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Collections.Dictionary;

public static class DictionaryExtension
{
    public static void AddIfMissing<TKey,T>(this Dictionary<TKey,T> dictionary,TKey key,[NotNull] T value)
    {
        if (dictionary.ContainsKey(key)) return;
        dictionary.Add(key,value);
    }

    public static void AddIfMissing<TKey, T>(this Dictionary<TKey, T> dictionary, KeyValuePair<TKey, T> kv)
    {
        if (dictionary.ContainsKey(kv.Key)) return;
        dictionary.Add(kv.Key, kv.Value);
    }
}
