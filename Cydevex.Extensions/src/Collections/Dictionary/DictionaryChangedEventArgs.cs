/*
 * Carries the key and new value of a changed dictionary entry.
 */
namespace Cydevex.Extensions.Collections.Dictionary;

public class DictionaryChangedEventArgs<TKey, TValue>(TKey key, TValue? value) : EventArgs
{
    public TKey Key { get; } = key;
    public TValue? Value { get; } = value;
}
