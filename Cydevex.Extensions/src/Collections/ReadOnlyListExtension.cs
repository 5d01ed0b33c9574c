/*
 * Adds lookup helpers to IReadOnlyList<T>: a linear IndexOf, a neighbor lookup by offset with
 * optional wrap-around, and a conversion into DisposableReadOnlyList<T>.
 */
namespace Cydevex.Extensions.Collections
{
    public static class ReadOnlyListExtension
    {
        #region その他の実装

        public static T? GetRelatedItem<T>(this IReadOnlyList<T> list, T element, int indexDiff, bool loop = false)
        {
            if (!list.Any()) return default;
            if (element is null) return default;

            // With duplicate elements, the first match sets the position.
            var index = list.IndexOf(element);
            if (index is -1) return default;

            if (indexDiff == 0)
            {
                return element; // 差分なし
            }
            if (list.Count == 1)
            {
                return loop ? element : default;
            }

            var newIndex = index + indexDiff;

            if (0 <= newIndex && newIndex < list.Count) return list[newIndex];
            // Wraps by repeated subtraction: with Count 4, index 3 and indexDiff 2, newIndex 5
            // becomes 1.
            if (0 <= newIndex && !(newIndex < list.Count) && loop)
            {
                for (; newIndex >= list.Count; newIndex -= list.Count) { }
                return list[newIndex];
            }
            if (newIndex < 0 && loop)
            {
                // Negative offsets wrap upward: index 0 with indexDiff -5 and Count 4 goes -5, -1,
                // then 3.
                for (; newIndex < 0; newIndex += list.Count) { }
                return list[newIndex];
            }
            // Without loop, any position outside the list returns default.
            return default;
        }

        public static int IndexOf<T>(this IReadOnlyList<T> self, T elementToFind)
        {
            var i = 0;
            foreach (var element in self)
            {
                if (EqualityComparer<T>.Default.Equals(element, elementToFind))
                    return i;

                i++;
            }
            return -1;
        }

        // 拡張メソッド
        public static DisposableReadOnlyList<T> ToDisposableReadOnlyList<T>(this IEnumerable<T> self)
            where T : IDisposable
        {
            // self is typed IEnumerable<T>, so the copying ToList constructor is always chosen.
            return new DisposableReadOnlyList<T>(self);
        }

        #endregion
    }
}
