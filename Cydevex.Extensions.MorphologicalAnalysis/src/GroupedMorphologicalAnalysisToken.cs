using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.Linq;
using System.Collections;

namespace Cydevex.Extensions.MorphologicalAnalysis;

/// <summary>
/// 形態素解析生成トークンを連結トークンで扱います。
/// </summary>
public sealed record GroupedMorphologicalAnalysisToken : IGroupedMorphologicalAnalysisToken
{
    /// <summary>
    /// 形態素解析生成トークンを連結トークンとして初期化します。
    /// </summary>
    /// <param name="items">生成トークン</param>
    /// <param name="end">連結の区切り方式</param>
    public GroupedMorphologicalAnalysisToken(
        ReadOnlyMemory<IMorphologicalAnalysisToken> items,
        TokenGroupingMethod end)
    {
        // Items must hold at least one token, because the first and last are indexed without a
        // check. Create never passes an empty slice.
        this.Items = items;
        this.End = end;
        // None marks an unsplit end, so any other boundary kind counts as grouped.
        this.Grouped =
            end is not TokenGroupingMethod.None;
        this.Length = Enumerable
            .Select(Enumerable
                .Select(Enumerable
                    .Range(start: 0, count: this.Items.Length), x => this.Items.Span[x]), x => x.StringSegment.Length)
            .Sum();

        var buffer = Enumerable.OfType<string>(
            (
                from x in items.ToEnumerable()
                select x.StringSegment.Buffer
            ).AsEnumerable())
                .FirstOrDefault();

        // The span starts at the first token's offset and covers the summed length, so the tokens
        // must sit next to each other in one buffer. Offsets 5 (length 2) and 7 (length 3) give
        // offset 5, length 5.
        this.StringSegment = new(buffer ?? "",
            items.Span[0].StringSegment.Offset,
            this.Length);

        this.Reading = Enumerable
            .Select(items.ToEnumerable(), x => x.Reading)
            .JoinString();
    }

    /// <summary>
    /// 連結しているトークンの文字列長
    /// </summary>
    public int Length { get; }

    /// <summary>
    /// 連結しているトークンの格納先
    /// </summary>
    public ReadOnlyMemory<IMorphologicalAnalysisToken> Items { get; init; }

    /// <summary>
    /// 引数で受け継ぐプロパティ
    /// </summary>
    public TokenGroupingMethod End { get; }

    /// <summary>
    /// 連結しているかどうか
    /// </summary>
    public bool Grouped { get; }

    /// <summary>
    /// 列挙子を取得します。
    /// </summary>
    /// <returns>列挙子</returns>
    IEnumerator IEnumerable.GetEnumerator()
        => this.GetEnumerator();

    public string Reading { get; }

    /// <summary>
    /// Classification flags follow the last token, since it decides how the group meets the next
    /// one.
    /// </summary>
    public bool IsEndOfLine
        => this.Items.Span[^1].IsEndOfLine;
    public bool IsReadBreak
        => this.Items.Span[^1].IsReadBreak;

    public bool IsBracketStart
        => this.Items.Span[^1].IsBracketStart;

    public bool IsBracketEnd
        => this.Items.Span[^1].IsBracketEnd;

    public bool IsWhitespace
        => this.Items.Span[^1].IsWhitespace;

    public bool IsNoun
        => this.Items.Span[^1].IsNoun;

    public bool IsVerb
        => this.Items.Span[^1].IsVerb;

    public bool IsAuxiliaryVerb
        => this.Items.Span[^1].IsAuxiliaryVerb;

    public bool IsAdjective
        => this.Items.Span[^1].IsAdjective;

    public bool IsParticle
        => this.Items.Span[^1].IsParticle;

    public bool IsDependent
        => this.Items.Span[^1].IsDependent;

    public string ToYomigana(YomiganaConversionOptions options)
    {
        var items = this.Items;
        return items
            .ToEnumerable()
            .Select(x => x.ToYomigana(options))
            .JoinString();
    }

    public TokenGroupingMethod IsDivided(IMorphologicalAnalysisToken next)
        => this.Items.Span[^1].IsDivided(next);

    public StringSegment StringSegment { get; }

    /// <summary>
    /// 連結しているトークンの格納先を走査する列挙子を返します。
    /// </summary>
    /// <returns>列挙子</returns>
    public IEnumerator<IMorphologicalAnalysisToken> GetEnumerator()
    {
        var items = this.Items;
        return items.ToEnumerable().GetEnumerator();
    }

    public override string ToString()
        => $"{nameof(Length)}: {Length}\r\n" +
            $"{nameof(Items)}:\r\n" +
            Enumerable.Select(Enumerable
                .Select(Enumerable
                    .Range(start: 0, count: Items.Length), x => Items.Span[x]), x => x.ToString()).JoinString(Environment.NewLine);

    /// <summary>
    /// This runs lazily: the input is read and split only when enumeration starts. A boundary
    /// splits only when the rule returns something other than None and method includes it. Tokens
    /// A, B, C with a split allowed only before C give [A, B] and [C].
    /// </summary>
    public static IEnumerable<GroupedMorphologicalAnalysisToken> Create(
        IEnumerable<IMorphologicalAnalysisToken> tokens,
        TokenGroupingMethod method)
    {
        var results = tokens.ToArray().AsMemory();

        // 現在の対象
        int start = 0;
        // 走査
        for (int i = 0; i < results.Length; i++)
        {
            // 次の走査対象
            if (i > 0)
            {
                // 今のもの
                var current = results.Span[i];

                // 前のもの
                var beforeone = results.Span[(i - 1)];

                // 判定
                var divide = beforeone.IsDivided(current);

                // 連結決定がされたトークン
                // 連結の方式対象区間
                // 連結結果の回収
                if (divide is not TokenGroupingMethod.None && method.HasFlag(divide))
                {
                    // The group keeps the boundary kind that closed it.
                    yield return new GroupedMorphologicalAnalysisToken(results[start..(i)], divide);

                    // 順を対象に進める
                    start = i;
                }
            }
        }

        // 残りを回収
        if (results[start..].IsEmpty is not true)
        {
            // The trailing group is closed against the end of input by passing null.
            yield return new GroupedMorphologicalAnalysisToken(results[start..],
                results.Span[^1].IsDivided(null));
        }
    }
}
