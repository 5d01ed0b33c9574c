using System.IO;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Windows.Dialogs;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX4.Documents.FileList;

/// <summary>
/// 文書を保存するファイルを選ぶダイアログ
/// </summary>
public sealed class DocumentSaveFileDialog : IDocumentSaveFileDialog
{
    /// <inheritdoc />
    public FilePath? GetSaveFile(DirectoryPath directory, string fileName)
    {
        // The file name's extension is the format the document is written in, so the filter
        // offers only that one.
        var extension = Path.GetExtension(fileName);
        var path = WpfFileDialog.ShowSaveFileDialog(dialog =>
        {
            dialog.Title = "名前を付けて保存";
            dialog.InitialDirectory = directory.EnsureExists().FullPath ?? "";
            dialog.FileName = fileName;
            dialog.DefaultExt = extension;
            dialog.Filter = new DialogFilter("保存形式", "*" + extension).Filter;
        });

        return path?.AsFilePath();
    }
}
