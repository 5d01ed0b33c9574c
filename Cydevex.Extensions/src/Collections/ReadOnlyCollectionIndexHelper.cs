/*
 * Gives IReadOnlyCollection<T> the same neighbor checks and steps as the IList<T> helpers, working
 * only from Count because there is no indexer. Next and Previous compute the offset one step away
 * and return Index.Start when it falls below zero. Positions past the end are clamped to ^1, the
 * last element.
 */
namespace Cydevex.Extensions.Collections
{
    public static class ReadOnlyCollectionIndexHelper
    {
        #region IReadOnlyCollectionのIndexアクセサ実装


        public static bool HasNext<T>(this IReadOnlyCollection<T> list, int index) =>
            HasNext(list, Index.FromStart(index));

        public static bool HasPrevious<T>(this IReadOnlyCollection<T> list, int index) =>
            HasPrevious(list, Index.FromStart(index));

        public static bool HasNext<T>(this IReadOnlyCollection<T> list, Index index) 
        {
            var i = index.GetOffset(list.Count) + 1;
            return i < 0 ? false :
                i < list.Count ? true : false;
        }

        public static bool HasPrevious<T>(this IReadOnlyCollection<T> list, Index index) 
        {
            // Index 0 gives -1, so there is no previous; with Count 3, ^0 gives 2, so there is.
            var i = index.GetOffset(list.Count) - 1;
            return i < 0 ? false :
                i < list.Count ? true : false;
        }

        public static int Next<T>(this IReadOnlyCollection<T> list, int index) => Next(list, Index.FromStart(index)).GetOffset(list.Count);
        public static int Previous<T>(this IReadOnlyCollection<T> list, int index) => Previous<T>(list, Index.FromStart(index)).GetOffset(list.Count);
        public static Index Next<T>(this IReadOnlyCollection<T> list, Index index) 
        {
            var i = index.GetOffset(list.Count) + 1;
            if (i < 0) return Index.Start;
            var n = Index.FromStart(i);
            var o = n.GetOffset(list.Count);
            // For Count 3 and index 2, o is 3, which is past the end, so ^1 is returned and the
            // int overload yields 2.
            return o < 0 ? 0 :
                o < list.Count ? o :
                Index.FromEnd(1);
        }

        public static Index Previous<T>(this IReadOnlyCollection<T> list, Index index) 
        {
            var i = index.GetOffset(list.Count) - 1;
            // Stepping before the start returns Index.Start, so Previous(0) yields 0 rather than
            // wrapping.
            if (i < 0) return Index.Start;
            var n = Index.FromStart(i);
            var o = n.GetOffset(list.Count);
            return o < 0 ? 0 :
                o < list.Count ? o :
                Index.FromEnd(1);
        }
        #endregion
    }
}
