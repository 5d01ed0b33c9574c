using System;

namespace Cydevex.Extensions.MorphologicalAnalysis.Option;

/// <summary>
/// Immutable options; unset Target and Mode take their enums' zero value, and results are joined
/// with no separator.
/// </summary>
public sealed record ToReadingOption
{
    /// <summary>
    /// 出力対象
    /// </summary>
    public ToReadingTarget Target { get; init; }

    /// <summary>
    /// 出力モード
    /// </summary>
    public ToReadingMode Mode { get; init; }

    /// <summary>
    /// フォーマット用関数
    /// </summary>
    public Func<string, string, string> Format { get; init; } = ToReadingFormatter.ReadingFormat;

    /// <summary>
    /// 結合用セパレータ
    /// </summary>
    public string JoinSeparator { get; init; } = string.Empty;
}
