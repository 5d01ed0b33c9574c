/*
 * Groups playback procedures as read-only properties. There is one string state procedure, two
 * procedures parameterized by a FileListItem and twelve parameterless ones. Four observable lists
 * hold string state procedures of the same type as PlayLatestHistory.
 */
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback;

/// <summary>
/// 再生機能を表します。ファイルリスト、見出し、表、テキストエディタのメニューから使用します。
/// </summary>
public interface IPlayService
{
    ModelProcedure PlayAuto { get; }

    StateModelProcedure<string> PlayLatestHistory { get; }

    ParameterizedModelProcedure<FileListItem> PlaySpecifiedFile { get; }

    ParameterizedModelProcedure<FileListItem> PlayFilesFromSpecifiedFile { get; }

    ModelProcedure PlayFile { get; }

    ModelProcedure PlayFilesFrom { get; }

    ModelProcedure PlayCheckedFiles { get; }

    ModelProcedure PlayChapters { get; }

    ModelProcedure PlayCheckedChapters { get; }

    ModelProcedure PlayTables { get; }

    ModelProcedure PlayCheckedTables { get; }

    ModelProcedure PlayEditingText { get; }

    ModelProcedure PlayAfterCaret { get; }

    ModelProcedure PlaySelected { get; }

    ModelProcedure PlaySelectedLoop { get; }

    /// <summary>
    /// Each of these four lists holds StateModelProcedure&lt;string&gt; items, the same type as
    /// PlayLatestHistory.
    /// </summary>
    IReadonlyObservableList<StateModelProcedure<string>> FileListHistory { get; }

    IReadonlyObservableList<StateModelProcedure<string>> ChapterSelectorHistory { get; }

    IReadonlyObservableList<StateModelProcedure<string>> TextEditorHistory { get; }

    IReadonlyObservableList<StateModelProcedure<string>> TableSelectorHistory { get; }
}
