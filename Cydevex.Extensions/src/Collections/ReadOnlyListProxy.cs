using System.Collections;

namespace Cydevex.Extensions.Collections;

/// <summary>
/// A read-only view that projects each element of the source when it is read.
/// </summary>
public sealed class ReadOnlyListProxy<TSource, T> : IReadOnlyList<T>
{
	private readonly IReadOnlyList<TSource> _source;
	private readonly Func<TSource, T> _func;

	public ReadOnlyListProxy(IReadOnlyList<TSource> source, Func<TSource, T> func)
	{
		_source = source;
		_func = func;
	}

	public int Count => _source.Count;

	public T this[int index] => _func(_source[index]);

	public IEnumerator<T> GetEnumerator()
	{
		foreach (var item in _source)
		{
			yield return _func(item);
		}
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
