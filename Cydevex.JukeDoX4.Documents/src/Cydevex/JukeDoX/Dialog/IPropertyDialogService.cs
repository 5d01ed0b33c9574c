/*
 * Opens the property view for a given file list item or for the current selection.
 */
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Dialog;

/// <summary>
/// 文書のプロパティを表示する機能を表します。
/// </summary>
public interface IPropertyDialogService
{
    ParameterizedModelProcedure<FileListItem> ShowFileProperty { get; }

    ModelProcedure ShowSelectedFileProperty { get; }
}
