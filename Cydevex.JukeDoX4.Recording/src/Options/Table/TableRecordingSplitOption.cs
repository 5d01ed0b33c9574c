/*
 * Each value carries the label shown to the user: not split, per table, or per cell.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.JukeDoX4.Recording.Options.Table;

/// <summary>
/// 表を録音単位に分ける方法です。
/// </summary>
public enum TableRecordingSplitOption
{
    [EnumDisplayName("分けない")]
    All,

    [EnumDisplayName("表ごと")]
    PerTable,

    [EnumDisplayName("セルごと")]
    PerCell,
}
