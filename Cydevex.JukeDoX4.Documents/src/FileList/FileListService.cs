/*
 * Exposes the file list's user commands (open, create, reorder, remove, save, reload, reveal in
 * Explorer, open with the associated program) as ModelProcedure objects whose enabled state
 * follows reactive conditions. The constructor derives three boolean reactive properties from the
 * list selector and the document context, and pairs each command with one of them as its
 * condition. Each command body reads the current selection only when it runs, so it acts on
 * whatever is selected at that moment. Playback, recording, export and dialog commands come from
 * optional services in the container and stay null when a service is absent. The derived
 * properties and the commands are all collected into _d.
 */
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Diagnostics;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.Extensions.Windows;
using Cydevex.Extensions.Windows.Dialogs;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.JukeDoX.Command;
using Cydevex.JukeDoX.Dialog;
using Cydevex.JukeDoX.Export;
using Cydevex.JukeDoX.FileList.Factory;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX.Recording;
using Cydevex.SourceGenerators.Disposable;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Cydevex.JukeDoX4.Documents.FileList;

[Disposable("_d")]
public sealed partial class FileListService : IFileListCommands
{
    private readonly Cydevex.JukeDoX.FileList.FileListItemCollection _fileListItemCollection;
    private readonly Cydevex.JukeDoX.FileList.FileListSelector _fileListSelector;
    private readonly FileListItemFactory _factory;

    /// <summary>
    /// Holds every derived property and command built in the constructor, and is left out of
    /// data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public FileListService(
        Cydevex.JukeDoX.FileList.FileListItemCollection fileListItemCollection,
        Cydevex.JukeDoX.FileList.FileListSelector fileListSelector,
        IDocumentContext documentContext,
        FileListItemFactory factory,
        Prism.Ioc.IContainerProvider provider
        )
    {
        _fileListItemCollection = fileListItemCollection;
        _fileListSelector = fileListSelector;
        _factory = factory;

        // These services are optional, so each result may be null; the ?. accesses further down
        // then leave the matching command null.
        var playService = provider.TryResolve<IPlayService>();
        var recordService = provider.TryResolve<IRecordService>();
        var daisyService = provider.TryResolve<IDaisyExportService>();
        var propertyDialogService = provider.TryResolve<IPropertyDialogService>();
        var rubyDialogService = provider.TryResolve<IRubyDialogService>();

        // True while the selector holds an item. The seed value comes from the current selection,
        // so the property is correct before the first change arrives.
        var selected = fileListSelector
            .Selected
            .Select(x => x is not null)
            .ToReadOnlyReactivePropertySlim(fileListSelector.Selected.Value is not null)
            .AddTo(_d);
        // Switch follows only the Loading stream of the item selected most recently, so an earlier
        // item's loading changes stop counting once another is selected. With no selection this is
        // false. The seed is true only when an item is selected and not busy, because null?.IsBusy
        // is false does not match.
        var selectedLoadingFinished = fileListSelector
            .Selected
            .Select(x => x is not null ? x.Loading.Select(z => !z) : Observable.Return(false))
            .Switch()
            .ToReadOnlyReactivePropertySlim(fileListSelector.Selected.Value?.Loading.IsBusy is false)
            .AddTo(_d);
        // True while the document context has a selected document.
        var documentSelected = documentContext
            .SelectedDocument
            .Select(x => x is not null)
            .ToReadOnlyReactivePropertySlim(documentContext.SelectedDocument.Value is not null)
            .AddTo(_d);

        // These five commands have no condition and are always enabled.
        OpenFile = new ModelProcedure(AlwaysTrueReactiveProperty.Instance, OpenFileCore).AddTo(_d);
        OpenFolder = new ModelProcedure(AlwaysTrueReactiveProperty.Instance, OpenFolderCore).AddTo(_d);
        CreateEmptyFile = new ModelProcedure(AlwaysTrueReactiveProperty.Instance, CreateEmptyFileCore).AddTo(_d);
        CreateFromClipboard = new ModelProcedure(AlwaysTrueReactiveProperty.Instance, CreateFromClipboardCore).AddTo(_d);
        SelectALl = new ModelProcedure(AlwaysTrueReactiveProperty.Instance, SelectALlCore).AddTo(_d);
        // The checked-item commands are enabled only while the collection reports any selected
        // item.
        MoveUpChecked = new ModelProcedure(_fileListItemCollection.AnySelected, MoveUpCheckedCore).AddTo(_d);
        MoveDownChecked = new ModelProcedure(_fileListItemCollection.AnySelected, MoveDownCheckedCore).AddTo(_d);
        RemoveChecked = new ModelProcedure(_fileListItemCollection.AnySelected, RemoveCheckedCore).AddTo(_d);
        // Save and OpenEditingExplorer take their condition from the document context, while their
        // bodies act on the file list selector.
        Save = new ModelProcedure(documentSelected, SaveCore).AddTo(_d);
        Reload = new ModelProcedure(selectedLoadingFinished, ReloadCore).AddTo(_d);
        Remove = new ModelProcedure(selected, RemoveCore).AddTo(_d);
        OpenExplorer = new ModelProcedure(selected, OpenExplorerCore).AddTo(_d);
        OpenEditingExplorer = new ModelProcedure(documentSelected, OpenEditingExplorerCore).AddTo(_d);
        OpenAssociation = new ModelProcedure(selected, OpenAssociationCore).AddTo(_d);
        MoveUp = new ModelProcedure(selected, MoveUpCore).AddTo(_d);
        MoveDown = new ModelProcedure(selected, MoveDownCore).AddTo(_d);

        // Each of these stays null when its service was not resolved.
        PlayFile = playService?.PlayFile;
        PlayFromFile = playService?.PlayFilesFrom;
        PlayCheckedFiles = playService?.PlayCheckedFiles;
        RecordFile = recordService?.RecordSelectedFile;
        SaveDaisy = daisyService?.ExportSelectedFile;
        ShowProperty = propertyDialogService?.ShowSelectedFileProperty;
        ShowRuby = rubyDialogService?.ShowSelectedFileRuby;

    }

    public ModelProcedure OpenFile { get; }

    public ModelProcedure OpenFolder { get; }

    public ModelProcedure CreateEmptyFile { get; }

    public ModelProcedure CreateFromClipboard { get; }

    public ModelProcedure SelectALl { get; }

    public ModelProcedure MoveUpChecked { get; }

    public ModelProcedure MoveDownChecked { get; }

    public ModelProcedure RemoveChecked { get; }

    public ModelProcedure Save { get; }

    public ModelProcedure Reload { get; }

    public ModelProcedure Remove { get; }

    public ModelProcedure OpenExplorer { get; }

    public ModelProcedure OpenEditingExplorer { get; }

    public ModelProcedure OpenAssociation { get; }

    public ModelProcedure MoveUp { get; }

    public ModelProcedure MoveDown { get; }

    public ModelProcedure? PlayFile { get; }

    public ModelProcedure? PlayFromFile { get; }

    public ModelProcedure? PlayCheckedFiles { get; }

    public ModelProcedure? RecordFile { get; }

    public ModelProcedure? SaveDaisy { get; }

    public ModelProcedure? ShowProperty { get; }

    public ModelProcedure? ShowRuby { get; }

    public void OpenFileCore()
    {
        // Sets the title and the filter on the dialog before it is shown.
        void InitDialog(Ookii.Dialogs.Wpf.VistaOpenFileDialog dialog)
        {
            dialog.Title = "ファイルを開く";
            dialog.Filter = DialogFilter.All.Filter;
        }

        var openPath = WpfFileDialog.ShowOpenFilesDialog(InitDialog);
        // A null result means no paths were chosen, and then nothing is opened.
        if (openPath is null) return;

        // FireAndForget starts the asynchronous open, and this method returns without waiting for
        // it to finish.
        _factory
            .OpenFromPathAsync(openPath)
            .FireAndForget();
    }

    public void OpenFolderCore()
    {
        void InitDialog(Ookii.Dialogs.Wpf.VistaFolderBrowserDialog dialog)
        {
            dialog.Description = "フォルダーを開く";
        }

        var folderPath = WpfFileDialog.ShowSelectFolderDialog(InitDialog);
        if (folderPath is null) return;
        // OpenFromPathAsync takes a sequence, so the single folder path is wrapped as a
        // one-element sequence.
        _factory
            .OpenFromPathAsync(EnumerableEx.Return(folderPath))
            .FireAndForget();
    }

    public void SelectALlCore()
    {
        // Sets the check state on every item, which makes AnySelected true and enables the
        // checked-item commands.
        foreach (var model in _fileListItemCollection)
        {
            model.Selected.Value = true;
        }
    }

    public void CreateEmptyFileCore()
    {
        // Opens a new .txt document with empty content.
        _factory
            .OpenFromContentAsync(
                ".txt",
                "新しいファイル",
                "")
            .FireAndForget();
    }

    public void CreateFromClipboardCore()
    {
        // The formats are tried in order: file drop list, CSV, Unicode text, then plain text, and
        // the first match wins. For example, a copy that offers both CSV and plain text opens as a
        // .csv document. If no format matches, nothing happens.
        if (Clipboard.ContainsFileDropList())
        {
            // OfType<string> turns the StringCollection into a typed sequence of paths.
            var files = Clipboard.GetFileDropList().OfType<string>();
            _factory
                .OpenFromPathAsync(files)
                .FireAndForget();
        }
        else if (Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue))
        {
            var text = Clipboard.GetText(TextDataFormat.CommaSeparatedValue);
            _factory
                .OpenFromContentAsync(
                ".csv",
                "新しいファイル",
                text)
                .FireAndForget();
        }
        else if (Clipboard.ContainsText(TextDataFormat.UnicodeText))
        {
            var text = Clipboard.GetText(TextDataFormat.UnicodeText);
            _factory
                .OpenFromContentAsync(
                ".txt",
                "新しいファイル",
                text)
                .FireAndForget();
        }
        else if (Clipboard.ContainsText(TextDataFormat.Text))
        {
            var text = Clipboard.GetText(TextDataFormat.Text);
            _factory
                .OpenFromContentAsync(
                ".txt",
                "新しいファイル",
                text)
                .FireAndForget();
        }
    }

    public void MoveUpCheckedCore()
    {
        // ToArray takes a snapshot, because Move changes the collection during the loop. Items
        // move from top to bottom so that adjacent checked items keep their order: with items at 2
        // and 3 checked, item 2 goes to 1 and then item 3 goes to 2.
        foreach (var model in _fileListItemCollection.Where(x => x.Selected.Value).ToArray())
        {
            _fileListItemCollection.Move(model, -1);
        }
    }

    public void MoveDownCheckedCore()
    {
        // Reversed so that items move from the bottom up, for the same reason as
        // MoveUpCheckedCore. With items at 2 and 3 checked, item 3 goes to 4 first and then item 2
        // goes to 3.
        foreach (var model in _fileListItemCollection.Where(x => x.Selected.Value).Reverse().ToArray())
        {
            _fileListItemCollection.Move(model, +1);
        }
    }

    public void RemoveCheckedCore()
    {
        // Snapshot of the checked items, so all of them are removed in one TryRemove call.
        var removed = _fileListItemCollection
            .Where(x => x.Selected.Value)
            .ToArray();
        _fileListItemCollection.TryRemove(removed);
    }

    public void SaveCore()
    {
        // Saves the item selected in the file list, and does nothing when no item is selected.
        var target = _fileListSelector.Selected.Value;
        target?.Save();
    }

    public void ReloadCore()
    {
        var target = _fileListSelector.Selected.Value;
        target?.Reload();
    }

    public void RemoveCore()
    {
        var target = _fileListSelector.Selected.Value;
        if (target is null) return;

        // Select the neighbour above before removing, so the selector never holds an entry that is
        // gone. At index 0, or when the entry is not found, the first other entry is selected instead.
        var index = _fileListItemCollection.IndexOf(target);
        // Example: removing the item at index 3 selects index 2. Removing A from [A, B] selects B.
        // Removing the only item passes null to Select.
        if (index >= 1)
        {
            _fileListSelector.Select(_fileListItemCollection[index - 1]);
        }
        else
        {
            _fileListSelector.Select(_fileListItemCollection.FirstOrDefault(x => !ReferenceEquals(x, target)));
        }
        _fileListItemCollection.TryRemove(new[] { target });
    }

    public void OpenExplorerCore()
    {
        var target = _fileListSelector.Selected.Value;
        if (target is null) return;

        // Uses the path the item was loaded from. OpenEditingExplorerCore uses the save path
        // instead.
        Explorer.OpenFile((FilePath)target.DocumentOrigin.FilePath);
    }

    public void OpenEditingExplorerCore()
    {
        var target = _fileListSelector.Selected.Value;
        if (target is null) return;
        // Does nothing while the item has no FilePath as its save path.
        if (target.SavePath.Value is FilePath path)
            Explorer.OpenFile(path);
    }

    public void OpenAssociationCore()
    {
        var target = _fileListSelector.Selected.Value;
        if (target is null) return;

        // With UseShellExecute the shell opens the file with its associated program instead of
        // running it as an executable.
        ProcessStartInfo info = new(target.DocumentOrigin.FilePath)
        {
            UseShellExecute = true
        };
        // Disposes the returned Process handle at once, without waiting for the program. A null
        // result from Process.Start is allowed by using.
        using var _ = Process.Start(info);
    }

    public void MoveUpCore()
    {
        var target = _fileListSelector.Selected.Value;
        if (target is null) return;
        // Moves the selected item one step up. The selection stays on the same item.
        _fileListItemCollection.Move(target, -1);
    }

    public void MoveDownCore()
    {
        var target = _fileListSelector.Selected.Value;
        if (target is null) return;

        // Moves the selected item one step down, the mirror of MoveUpCore.
        _fileListItemCollection.Move(target, 1);
    }
}
