using Cydevex.Extensions.Collections.Table;
using Cydevex.JukeDoX4.Recording.Options.Splitting;
using Cydevex.JukeDoX4.Recording.Options.Table;

namespace Cydevex.JukeDoX4.Recording.Options;

/// <summary>
/// 録音単位への分け方です。章ごと、表の分け方と読む順序、区切りの指定からなります。
/// </summary>
public sealed record RecordingSplitParameter(
    bool PerChapter,
    TableRecordingSplitOption TableRecordingSplitOption,
    TableOrientationPriority TableOrientationPriority,
    TableHorizontalOrientation TableHorizontalOrientation,
    TableVerticalOrientation TableVerticalOrientation,
    bool EnableSplitter,
    IReadOnlyList<IRecordingSplitter> Splitters);
