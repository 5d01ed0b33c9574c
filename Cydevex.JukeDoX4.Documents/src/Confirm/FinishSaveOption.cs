/*
 * Two choices for each unsaved file when the application closes.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.JukeDoX4.Documents.Confirm;

/// <summary>
/// 終了時に未保存のファイルをどうするかを表します。
/// </summary>
public enum FinishSaveOption
{
    [EnumDisplayName("保存する")]
    Save,

    [EnumDisplayName("保存しない")]
    Discard,
}
