/*
 * Adds Proxy, which pairs a read-only list with a projection function in a new ReadOnlyListProxy.
 */
namespace Cydevex.Extensions.Collections;

public static class ReadOnlyListProxyExtension
{
	public static ReadOnlyListProxy<TSource, T> Proxy<TSource, T>(this IReadOnlyList<TSource> source, Func<TSource, T> func)
		=> new ReadOnlyListProxy<TSource, T>(source, func);
}
