/*
 * Opens the ruby view for a given file list item or the current selection.
 */
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Dialog;

/// <summary>
/// 文書のルビを表示する機能を表します。
/// </summary>
public interface IRubyDialogService
{
    ParameterizedModelProcedure<FileListItem> ShowFileRuby { get; }

    ModelProcedure ShowSelectedFileRuby { get; }
}
