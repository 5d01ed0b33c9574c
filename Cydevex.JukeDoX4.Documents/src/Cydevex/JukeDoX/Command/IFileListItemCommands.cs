/*
 * Commands for a single item, each taking the FileListItem it acts on. FileListItemService
 * implements them. It builds the eight non-nullable ones itself and keeps them always enabled. The
 * six nullable ones come from optional services and stay null when that service cannot be
 * resolved, so callers must check them before binding.
 */
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Command;

/// <summary>
/// ファイルリストの項目ごとのコマンドを表します。省略できるコマンドは、機能がない場合に null となります。
/// </summary>
public interface IFileListItemCommands
{
    ParameterizedModelProcedure<FileListItem> Save { get; }

    ParameterizedModelProcedure<FileListItem> Reload { get; }

    ParameterizedModelProcedure<FileListItem> Remove { get; }

    ParameterizedModelProcedure<FileListItem> OpenExplorer { get; }

    ParameterizedModelProcedure<FileListItem> OpenEditingExplorer { get; }

    ParameterizedModelProcedure<FileListItem> OpenAssociation { get; }

    ParameterizedModelProcedure<FileListItem> MoveUp { get; }

    ParameterizedModelProcedure<FileListItem> MoveDown { get; }

    ParameterizedModelProcedure<FileListItem>? PlayFile { get; }

    ParameterizedModelProcedure<FileListItem>? PlayFromFile { get; }

    ParameterizedModelProcedure<FileListItem>? RecordFile { get; }

    ParameterizedModelProcedure<FileListItem>? SaveDaisy { get; }

    ParameterizedModelProcedure<FileListItem>? ShowProperty { get; }

    ParameterizedModelProcedure<FileListItem>? ShowRuby { get; }
}
