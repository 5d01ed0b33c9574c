/*
 * Splits a token sequence into consecutive groups. Grouping splits where the preceding token
 * reports a boundary kind that the caller enabled. GroupingByCondition splits where the predicate
 * changes from true to false. Both copy the input into one array and yield slices of it. Being
 * iterators, they do no work until they are enumerated, and an empty input yields no groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Extensions.MorphologicalAnalysis.Tokenize
{
    public static class KuromojiTokenExtension
    {
        public static IEnumerable<GroupedKuromojiToken> Grouping(this IEnumerable<KuromojiToken> self, TokenGroupingMethod method)
        {
            // The slices yielded below view this one array, so the tokens are not copied again for
            // each group.
            var result = self.ToArray().AsMemory();

            int current = 0;
            for (int i = 0; i < result.Length; i++)
            {
                if (i != 0) // 1番以降の要素で判定する
                {
                    var prev = result.Span[i - 1];
                    var curr = result.Span[i];
                    var split = prev.IsDivided(curr);
                    // A boundary counts only if it is not None and the requested method includes
                    // its flag. Other boundaries leave the current group growing.
                    if (split != TokenGroupingMethod.None && method.HasFlag(split))
                    {
                        var _current = current;
                        yield return new GroupedKuromojiToken(result[_current..i], split);
                        current = i; // 次回以降の分割開始点は、今回分割地点以降
                    }
                }
            }

            var rest = result[current..]; 
            if (!rest.IsEmpty)
            {
                var last = rest.Span[^1];
                // The last group has no following token, so its kind comes from asking the final
                // token about a null successor.
                yield return new GroupedKuromojiToken(rest, last.IsDivided(null));
            }
        }

        /// <summary>
        /// 条件でグループ化する
        /// </summary>
        /// <param name="self"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static IEnumerable<ConditionGroupedKuromojiToken> GroupingByCondition(this IEnumerable<KuromojiToken> self, Func<KuromojiToken, bool> condition)
        {
            var result = self.ToArray().AsMemory();

            int current = 0;
            for (int i = 0; i < result.Length; i++)
            {
                if (i != 0) // 1番以降の要素で判定する
                {
                    var prev = result.Span[i - 1];
                    var curr = result.Span[i];

                    // For conditions T T F F T F, splits happen at indexes 2 and 5. This gives
                    // [0..2] and [2..5], both flagged true, and the rest [5..].
                    var isV = condition(prev) && !condition(curr);

                    if (isV)
                    {
                        var _current = current;
                        yield return new ConditionGroupedKuromojiToken(result[_current..i], condition, isV);
                        current = i; // 次回以降の分割開始点は、今回分割地点以降
                    }
                }
            }

            var rest = result[current..];
            if (!rest.IsEmpty)
            {
                // The trailing group's flag is the condition of its last token, not the split flag
                // used above.
                yield return new ConditionGroupedKuromojiToken(rest, condition, condition(rest.Span[^1]));
            }
        }
    }
}
