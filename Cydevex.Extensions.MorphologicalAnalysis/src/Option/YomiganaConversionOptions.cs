/*
 * Carries the init-only settings that the grouped token's ToYomigana passes unchanged to each
 * contained token's own ToYomigana call.
 */
using Cydevex.Extensions.Text.Kanjis;

namespace Cydevex.Extensions.MorphologicalAnalysis.Option;

public sealed record YomiganaConversionOptions
{
    public ReaderKanjiLevel ReaderKanjiLevel { get; init; }
    public YomiganaTarget Target { get; init; }
    public YomiganaMode Mode { get; init; }
    public Func<string, string, string> Format { get; init; } = YomiganaFormatter.ReadingFormat;
    public string JoinSeparator { get; init; } = "";
}
