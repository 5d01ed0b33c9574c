/*
 * Small LINQ helpers for dropping nulls, replacing the last element, getting a read-only list
 * view, joining elements into text, checking for emptiness and pairing elements with indexes.
 */
using System.Diagnostics.CodeAnalysis;
using Cydevex.Extensions.Collections;

namespace Cydevex.Extensions.Linq;

public static class EnumerableExtensions
{
    /// <summary>null でない要素のみ返します。</summary>
    public static IEnumerable<T> NotNull<T>(this IEnumerable<T> self)
        where T : class
    {
        return self.Where(x => x is not null);
    }

    /// <summary>null でない要素を、そのまま value で返します。<br/>
    /// Nullable を unwrap するだけ。<br/>
    /// <see cref="NullableExtension.NotNull{T}(IEnumerable{T?})"/> と若干挙動が似ていますが、value で返します。<br/>
    /// null 条件演算子がないと中々直しにくいコードを書きやすくしておきます。</summary>
    public static IEnumerable<T> NotNull<T>(this IEnumerable<T?> self)
        where T : struct
    {
        // 先に Where して、後から Select した方が早くなる
        return self.Where(x => x.HasValue).Select(x => x!.Value);
    }

    public static IEnumerable<T> ReplaceLast<T>(this IEnumerable<T> self, Func<T, T> replacer)
    {
        using var enumerator = self.GetEnumerator();
        // Each element is held back one step, so the last one is known only when MoveNext fails;
        // empty input yields nothing, and a single element goes straight to replacer.
        if (!enumerator.MoveNext()) yield break;
        var current = enumerator.Current;
        while (enumerator.MoveNext())
        {
            yield return current;
            current = enumerator.Current;
        }

        var x = replacer(current);
        yield return x;
    }

    public static IReadOnlyList<T> ToReadOnlyList<T>(this IEnumerable<T> self)
    {
        // An existing IReadOnlyList is returned as is and an IList is handed to
        // ListToReadOnlyList; only other sequences are first buffered with ToArray.
        if (self is IReadOnlyList<T> readonlyList)
            return readonlyList;

        if (self is IList<T> list)
            return new ListToReadOnlyList<T>(list);

        return new ListToReadOnlyList<T>(self.ToArray());
    }

    public static string ToLines(this System.Collections.IEnumerable self)
    {
        return self.ToStrings(Environment.NewLine);
    }

    public static string ToLines<T>(this IEnumerable<T> self)
    {
        return self.ToStrings(Environment.NewLine);
    }

    public static string ToStrings(this System.Collections.IEnumerable self, string separator = ", ")
    {
        // OfType<object> skips null elements entirely, while the generic overload keeps them as
        // empty strings: a, null, b gives "a, b" here but "a, , b" there.
        return string.Join(separator, self.OfType<object>().Select(x => x.ToString()));
    }

    public static string ToStrings<T>(this IEnumerable<T> self, string separator = ", ")
    {
        return string.Join(separator, self.Select(x => x?.ToString() ?? ""));
    }

    public static bool IsNullOrEmpty([NotNullWhen(false)] this System.Collections.IEnumerable? self)
    {
        if (self is null) return true;
        // Any reads the first element, which still runs a deferred query or consumes a one-shot
        // sequence.
        return !self.OfType<object>().Any();
    }

    public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this IEnumerable<T>? self)
    {
        if (self is null) return true;
        return !self.Any();
    }

    public static IEnumerable<(T source, int index)> WithIndex<T>(this IEnumerable<T> self)
    {
        // Indexes are zero-based and follow enumeration order.
        return self.Select((x, i) => (x, i));
    }
}
