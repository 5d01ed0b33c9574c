/*
 * Lets the user pick dictionary files and reads them into importable entries, and shows a modal
 * dialog where converted import entries are reviewed before they are applied. File reading goes
 * through the injected composite reader. The dialog window, content and view model are created and
 * then initialized together before the window is shown.
 */
using System.Collections.Generic;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.Voices.Dictionary.Import;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System.Runtime.CompilerServices;
using Ookii.Dialogs.Wpf;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Import;

/// <summary>
/// DictionaryImportDialogのサービス実装です
/// </summary>
public sealed class DictionaryImportDialogService 
    : DialogServiceBase<DictionaryImportControl, DictionaryImportControlViewModel>
    , IDictionaryImportDialogService
{
    private readonly CompositeDictionaryFileReader _compositeDictionaryFileReader;

    /// <summary>
    /// コンストラクター
    /// </summary>
    public DictionaryImportDialogService(IContainerExtension containerExtension, CompositeDictionaryFileReader compositeDictionaryFileReader) : base(containerExtension)
    {
        _compositeDictionaryFileReader = compositeDictionaryFileReader;
    }

    /// <summary>
    /// Blocks until the modal window closes. On OK it returns the same list it was given, not a
    /// filtered copy. For any other result it returns null, so callers can tell a cancel apart.
    /// </summary>
    public IReadOnlyList<IImportEntry>? ShowSelectImportActionDialog(IReadOnlyList<IImportEntry> entries)
    {
        var dialogWindow = CreateDialogWindow();
        var content = CreateDialogContent();
        var viewModel = CreateViewModel(entries);

        Initialize(dialogWindow, content, viewModel);

        dialogWindow.ShowDialog();

        if(dialogWindow.Result.Result == ButtonResult.OK) 
        {
            return entries;
        }

        return null;
    }

    /// <summary>
    /// インポートファイルを選択しReadして返します
    /// </summary>
    public async IAsyncEnumerable<IImportableDictionaryEntry> OpenDictionaryExportFile()
    {
        // A null result means the user cancelled the file dialog, and the sequence then ends with
        // no items.
        var files = WpfFileDialog.ShowOpenFilesDialog(dialog =>
        {
            dialog.Title = "インポート辞書ファイル選択";
            dialog.Filter = "辞書ファイル|*.*";
        });

        if (files is null)
            yield break;

        foreach(var file in files) 
        {
            // Files are handled one at a time in the order returned. Each file is read completely
            // before its entries are yielded, and the read cannot be cancelled.
            var entries = await _compositeDictionaryFileReader.ReadFile(file, CancellationToken.None);

            foreach(var entry in entries) 
            {
                yield return entry;
            }
        }

        yield break;
    }

    private DictionaryImportControlViewModel CreateViewModel(
        IReadOnlyList<IImportEntry> entries
    )
    {
        // The view model wraps the same entries list that is returned on OK.
        var viewModel = new DictionaryImportControlViewModel(
            entries
        );
   
        return viewModel;
    }
}

public sealed partial class ImportEntryViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    public ImportEntryViewModel(IImportEntry importEntry)
    {
        ImportEntry = importEntry;
    }

    public IImportEntry ImportEntry { get; }

    /// <summary>
    /// Computed on every read and never raises change notification. An entry with zero available
    /// actions is disabled, and one or more enables it.
    /// </summary>
    public bool IsEnabled { get => ImportEntry.AvailableActions.Length >= 1; }

    /// <summary>
    /// The toolkit generates a notifying Selected property from this field.
    /// </summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    bool _selected;
}
