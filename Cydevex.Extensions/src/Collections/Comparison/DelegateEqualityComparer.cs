/*
 * Adapts two delegates into an IEqualityComparer<T>. Equals and GetHashCode forward to them
 * unchanged, so null handling is left to the delegates.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Collections.Comparison;

public sealed class DelegateEqualityComparer<T>(Func<T, T, bool> equals, Func<T, int> getHashCode) : IEqualityComparer<T>
{
    private readonly Func<T, T, bool> _equals = equals;
    private readonly Func<T, int> _getHashCode = getHashCode;

    public bool Equals(T? x, T? y) => _equals.Invoke(x!, y!);

    public int GetHashCode([DisallowNull] T obj) => _getHashCode.Invoke(obj);
}
