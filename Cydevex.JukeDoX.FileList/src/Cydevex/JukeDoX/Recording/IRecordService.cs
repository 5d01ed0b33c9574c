/*
 * Offers recording procedures as read-only properties: one parameterized by a FileListItem and
 * eight taking no parameter.
 */
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Recording;

/// <summary>
/// 録音機能を表します。ファイルリスト、見出し、表、テキストエディタのメニューから使用します。
/// </summary>
public interface IRecordService
{
    /// <summary>
    /// This is the only member that takes an argument.
    /// </summary>
    ParameterizedModelProcedure<FileListItem> RecordFile { get; }

    ModelProcedure RecordSelectedFile { get; }

    ModelProcedure RecordTextChapter { get; }

    ModelProcedure RecordCheckedTextChapters { get; }

    ModelProcedure RecordEditingText { get; }

    ModelProcedure RecordTextAfterCaret { get; }

    ModelProcedure RecordSelectedText { get; }

    ModelProcedure RecordSelectedTableChapter { get; }

    ModelProcedure RecordCheckedTableChapter { get; }
}
