namespace Cydevex.Extensions;

public static class EnumerableEmptyExtension
{
    /// <summary>
    /// True when the sequence has no element. Only the first element is read.
    /// </summary>
    public static bool IsEmpty<T>(this IEnumerable<T> self) => !self.Any();
}
