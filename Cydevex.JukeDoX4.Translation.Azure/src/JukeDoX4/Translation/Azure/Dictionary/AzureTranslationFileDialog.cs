/*
 * Shows the file dialogs for the Azure translation dictionary: choosing a .txt or .csv file to
 * import, choosing a .txt path to export to, and a dialog that saves a template table. Both file
 * methods return null when the dialog gives no path, and otherwise wrap the path in FilePath. The
 * template method shows TranslationTable through the DI container and returns the view model's
 * Result.
 */
using Ookii.Dialogs.Wpf;


using Prism.Ioc;

using Cydevex.Extensions.IO;
using Cydevex.Extensions.WPF;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Dictionary;

namespace Cydevex.JukeDoX4.Translation.Azure.Dictionary
{
  /// <summary>
  ///   Azure翻訳辞書ファイルダイアログ
  /// </summary>
  public sealed class AzureTranslationFileDialog
  {
    /// <summary>
    /// Only SaveTemplateFile uses the container.
    /// </summary>
    private readonly IContainerExtension _containerExtension;

    public AzureTranslationFileDialog(
      IContainerExtension containerExtension)
    {
      _containerExtension
        = containerExtension;
    }


    /// <summary>
    ///   ファイルを開くダイアログ
    /// </summary>
    public FilePath? OpenImportFile()
    {
      var path = WpfFileDialog.ShowOpenFileDialog(static dialog =>
      {
        dialog.Title
          = "翻訳辞書ファイル";
        // The first filter choice accepts both extensions, and the other two narrow it to one.
        dialog.Filter
          = "すべての形式の翻訳辞書ファイル (*.txt;*.csv)|*.txt;*.csv|翻訳辞書ファイル (*.txt)|*.txt|翻訳辞書一括登録ファイル (*.csv)|*.csv";
      });
      return path is null
        ? null
        : new FilePath(path);
    }

    public FilePath? SaveExportFile()
    {
      var path = WpfFileDialog.ShowSaveFileDialog(
          static dialog =>
          {
            dialog.Title
              = "翻訳辞書ファイル";
            dialog.Filter
              = "翻訳辞書ファイル (*.txt)|*.txt";
            // Proposed file name, with AddExtension set so a name typed without an extension gets
            // one.
            dialog.FileName
              = "Azure翻訳辞書ファイル.txt";
            dialog.AddExtension
              = true;
          });
      return path is null
        ? null
        : new FilePath(path);
    }

    /// <summary>
    ///   雛型ファイルを保存するダイアログ
    /// </summary>
    public TableDialogResult
      SaveTemplateFile()
    {
      // The factory resolves AzureTranslationLanguage to build the view model, the second delegate
      // reads its Result, and the last disposes the object it is given.
      return DialogService2.ShowDialog<TableDialogResult,
        TranslationTable, TranslationTableViewModel>(
        _containerExtension,
        static container
          => new(
            container.Resolve<AzureTranslationLanguage>()),
        static viewModel => viewModel.Result,
        static obj => obj.Dispose());
    }
  }
}
