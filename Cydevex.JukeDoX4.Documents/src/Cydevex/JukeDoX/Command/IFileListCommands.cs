/*
 * Commands for the file list as a whole, each a ModelProcedure taking no argument, unlike
 * IFileListItemCommands, whose commands take the FileListItem to act on. The nullable ones belong
 * to optional features such as playback, recording, DAISY saving, properties and ruby. Callers
 * must check them for null before binding.
 */
using Cydevex.Extensions.Modularity;

namespace Cydevex.JukeDoX.Command;

/// <summary>
/// ファイルリスト全体のコマンドを表します。省略できるコマンドは、機能がない場合に null となります。
/// </summary>
public interface IFileListCommands
{
    ModelProcedure OpenFile { get; }

    ModelProcedure OpenFolder { get; }

    ModelProcedure CreateEmptyFile { get; }

    ModelProcedure CreateFromClipboard { get; }

    ModelProcedure SelectALl { get; }

    ModelProcedure MoveUpChecked { get; }

    ModelProcedure MoveDownChecked { get; }

    ModelProcedure RemoveChecked { get; }

    ModelProcedure Save { get; }

    ModelProcedure Reload { get; }

    ModelProcedure Remove { get; }

    ModelProcedure OpenExplorer { get; }

    ModelProcedure OpenEditingExplorer { get; }

    ModelProcedure OpenAssociation { get; }

    ModelProcedure MoveUp { get; }

    ModelProcedure MoveDown { get; }

    ModelProcedure? PlayFile { get; }

    ModelProcedure? PlayFromFile { get; }

    ModelProcedure? PlayCheckedFiles { get; }

    ModelProcedure? RecordFile { get; }

    ModelProcedure? SaveDaisy { get; }

    ModelProcedure? ShowProperty { get; }

    ModelProcedure? ShowRuby { get; }
}
