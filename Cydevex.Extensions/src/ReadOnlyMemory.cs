/*
 * Gives ReadOnlyMemory<T> enumerable and read-only list views without copying the elements. The
 * list wrapper keeps the memory and reads through its Span on every access, so changes to the
 * underlying buffer show through.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Cydevex.Extensions;

public static class ReadOnlyMemory
{
    public static IEnumerable<T> ToEnumerable<T>(this in ReadOnlyMemory<T> self)
    {
        return MemoryMarshal.ToEnumerable(self);
    }

    public static IReadOnlyList<T> ToReadOnlyList<T>(this in ReadOnlyMemory<T> self)
    {
        return new MemoryReadonlyListWrapper<T>(self);
    }

    private sealed class MemoryReadonlyListWrapper<T> : IReadOnlyList<T>
    {
        private readonly ReadOnlyMemory<T> _self;

        public MemoryReadonlyListWrapper(ReadOnlyMemory<T> self)
        {
            _self = self;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < _self.Length; i++)
            {
                // The Span is fetched again on each step because a span local cannot live across a
                // yield in an iterator.
                yield return _self.Span[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _self.Length;

        /// <summary>
        /// An out-of-range index throws IndexOutOfRangeException from the Span indexer.
        /// </summary>
        public T this[int index] => _self.Span[index];
    }
}
