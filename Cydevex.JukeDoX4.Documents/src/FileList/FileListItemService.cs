/*
 * Backs the per-item commands of a file list. Each command takes the FileListItem it is invoked
 * with and either acts on it here (save, reload, remove, reorder, open in the shell) or forwards
 * it to a playback, recording, export or dialog service taken from the container. The collection
 * and selector passed in are shared state. Removal and reordering change that collection, and
 * removing the selected item moves the selection first. The eight commands built here are
 * collected in _d, the field the Disposable attribute names.
 */
using Prism.Ioc;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX.Dialog;
using Cydevex.JukeDoX.Export;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX.Recording;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Cydevex.Extensions;
using Cydevex.Extensions.Reactive;
using System.Linq;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Windows;
using Reactive.Bindings.Extensions;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Documents.FileList;

[Disposable("_d")]
public sealed partial class FileListItemService
     : JukeDoX.Command.IFileListItemCommands {

    /// <summary>
    /// Holds the commands created in the constructor. IgnoreDataMember keeps it out of
    /// data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    readonly CompositeDisposable _d = [];

    // ------------------------------------------------------------------------
    #region constructor

    public FileListItemService(
        JukeDoX.FileList.FileListItemCollection fileListItemCollection,
        JukeDoX.FileList.FileListSelector fileListSelector,
        IContainerProvider provider) {

        FileListItemCollection = fileListItemCollection;
        FileListSelector = fileListSelector;

        // This keeps the selector's reactive property itself rather than its current value, so it
        // follows later selection changes.
        SelectedFile = FileListSelector.Selected;

        // Any of these services may come back null. The assignments below then leave the matching
        // command null, so callers must check those commands before use.
        var playService = provider.TryResolve<IPlayService>();
        var recordService = provider.TryResolve<IRecordService>();
        var exportService = provider.TryResolve<IDaisyExportService>();
        var propertyDialog = provider.TryResolve<IPropertyDialogService>();
        var rubyDialog = provider.TryResolve<IRubyDialogService>();

        // Each local command is always executable through AlwaysTrueReactiveProperty and passes
        // the command's item parameter to its matching *Core handler.
        Save = new ParameterizedModelProcedure<JukeDoX.FileList.FileListItem>(
            AlwaysTrueReactiveProperty.Instance, SaveCore)
            .AddTo(_d);

        Reload = new ParameterizedModelProcedure<JukeDoX.FileList.FileListItem>(
            AlwaysTrueReactiveProperty.Instance, ReloadCore)
            .AddTo(_d);

        Remove = new ParameterizedModelProcedure<JukeDoX.FileList.FileListItem>(
            AlwaysTrueReactiveProperty.Instance, RemoveCore)
            .AddTo(_d);


        OpenExplorer = new ParameterizedModelProcedure<JukeDoX.FileList.FileListItem>(
            AlwaysTrueReactiveProperty.Instance, OpenExplorerCore)
            .AddTo(_d);

        OpenEditingExplorer = new ParameterizedModelProcedure<JukeDoX.FileList.FileListItem>(
            AlwaysTrueReactiveProperty.Instance, OpenEditingExplorerCore)
            .AddTo(_d);

        OpenAssociation = new ParameterizedModelProcedure<JukeDoX.FileList.FileListItem>(
            AlwaysTrueReactiveProperty.Instance, OpenAssociationCore)
            .AddTo(_d);

        MoveUp = new ParameterizedModelProcedure<JukeDoX.FileList.FileListItem>(
            AlwaysTrueReactiveProperty.Instance, MoveUpCore)
            .AddTo(_d);

        MoveDown = new ParameterizedModelProcedure<JukeDoX.FileList.FileListItem>(
            AlwaysTrueReactiveProperty.Instance, MoveDownCore)
            .AddTo(_d);


        // These reuse command objects owned by the services instead of wrapping them, so they are
        // not added to _d here.
        PlayFile = playService?.PlaySpecifiedFile;
        PlayFromFile = playService?.PlayFilesFromSpecifiedFile;
        RecordFile = recordService?.RecordFile;
        SaveDaisy = exportService?.ExportFile;
        ShowProperty = propertyDialog?.ShowFileProperty;
        ShowRuby = rubyDialog?.ShowFileRuby;

        return;
    }

    FileListItemCollection FileListItemCollection { get; }

    FileListSelector FileListSelector { get; }

    Reactive.Bindings.IReadOnlyReactiveProperty<FileListItem?> SelectedFile { get; }

    #endregion

    // ------------------------------------------------------------------------
    #region commands

    public ParameterizedModelProcedure<FileListItem> Save {
        get;
        set;
    }


    public ParameterizedModelProcedure<FileListItem> Reload {
        get;
        set;
    }


    public ParameterizedModelProcedure<FileListItem> Remove {
        get;
        set;
    }


    public ParameterizedModelProcedure<FileListItem> OpenExplorer {
        get;
        set;
    }


    public ParameterizedModelProcedure<FileListItem> OpenEditingExplorer {
        get;
        set;
    }


    public ParameterizedModelProcedure<FileListItem> OpenAssociation {
        get;
        set;
    }


    public ParameterizedModelProcedure<FileListItem> MoveUp {
        get;
        set;
    }


    public ParameterizedModelProcedure<FileListItem> MoveDown {
        get;
        set;
    }


    /// <summary>
    /// Null when no IPlayService was resolved, and the same holds for the other service-backed
    /// commands below with their own services.
    /// </summary>
    public ParameterizedModelProcedure<FileListItem>? PlayFile { get; set; }


    public ParameterizedModelProcedure<FileListItem>? PlayFromFile { get; set; }


    public ParameterizedModelProcedure<FileListItem>? RecordFile { get; set; }


    public ParameterizedModelProcedure<FileListItem>? SaveDaisy { get; set; }


    public ParameterizedModelProcedure<FileListItem>? ShowProperty { get; set; }

    public ParameterizedModelProcedure<FileListItem>? ShowRuby { get; set; }

    #endregion

    /// <summary>
    /// No check is made here; the item itself decides how saving proceeds.
    /// </summary>
    public void SaveCore(FileListItem fileListItem) {

        fileListItem.Save();
        return;
    }

    public void ReloadCore(FileListItem fileListItem) {

        fileListItem.Reload();
        return;
    }

    public void RemoveCore(FileListItem fileListItem) {

        var file = fileListItem;
        // The item being removed is still in the collection here, so its position decides the new
        // selection: removing index 3 selects index 2, while index 0 selects the item after it.
        if (FileListSelector.Selected.Value != file) {
            // 選択中以外では削除の前に選択の変更は行わない. ルビの編集の場合に
            // 編集中のファイルが読み込み直されないように.
            FileListItemCollection.TryRemove(file);
            return;
        }

        // In a single-item list the index is 0 and ElementAtOrDefault(1) yields null, so the
        // selection is cleared before the item goes.
        var index = FileListItemCollection.IndexOf(file);
        if (index >= 1) {
            FileListSelector.Select(FileListItemCollection[index - 1]);
        } else {
            FileListSelector.Select(FileListItemCollection.ElementAtOrDefault(1));
        }

        // Removal follows the selection change so the selector is not left pointing at an item
        // already gone from the collection.
        FileListItemCollection.TryRemove(file);
        return;
    }

    /// <summary>
    /// Uses the item's original source path, unlike OpenEditingExplorerCore, which uses the save
    /// path.
    /// </summary>
    public void OpenExplorerCore(FileListItem fileListItem) {

        Explorer.OpenFile((FilePath)fileListItem.DocumentOrigin.FilePath);

        return;
    }

    public void OpenEditingExplorerCore(FileListItem fileListItem) {

        // Does nothing while the item has no save path.
        if (fileListItem.SavePath.Value is { } path) {
            Explorer.OpenFile(path);
        }

        return;
    }

    public void OpenAssociationCore(FileListItem fileListItem) {
        // UseShellExecute has the shell open the file with the program associated with it. The
        // returned Process, which may be null, is disposed at once and is not waited on.
        var info = new ProcessStartInfo(fileListItem.DocumentOrigin.FilePath) {
            UseShellExecute = true,
        };
        using var _ = Process.Start(info);
        return;
    }

    public void MoveUpCore(FileListItem fileListItem) {

        // The offset is relative: -1 moves the item one place toward the start, and +1 in
        // MoveDownCore one place toward the end.
        FileListItemCollection.Move(fileListItem, -1);
        return;
    }

    public void MoveDownCore(FileListItem fileListItem) {

        FileListItemCollection.Move(fileListItem, +1);
        return;
    }
}
