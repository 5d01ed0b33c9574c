/*
 * Wires document handling into a Prism application: it registers the file list services, the
 * dialogs and one document loader per format in the container, then uses them at startup and at
 * shutdown. At startup it waits for the recent-files list to load, starts loading the open-file
 * list, and attaches the file-list view to "FileListRegion". At shutdown, CanFinalize offers
 * modified items for saving and can refuse closing; Finalize then persists the open-file list and
 * the recent list. Most services these hooks resolve are registered as singletons in
 * RegisterTypes, so later calls resolve the same instances that were loaded at startup.
 */
using System;
using System.Linq;
using System.Threading;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Documents.Confirm;
using Cydevex.JukeDoX4.Documents.DAISY2;
using Cydevex.JukeDoX4.Documents.DAISY3;
using Cydevex.JukeDoX4.Documents.Docx;
using Cydevex.JukeDoX4.Documents.Docx.Setting;
using Cydevex.JukeDoX4.Documents.Docx.Text;
using Cydevex.JukeDoX4.Documents.EML;
using Cydevex.JukeDoX4.Documents.FileList;
using Cydevex.JukeDoX4.Documents.Xlsx;
using Cydevex.JukeDoX4.Documents.CSV;
using Cydevex.JukeDoX4.Documents.DocumentRuby;
using Cydevex.JukeDoX4.Documents.EPUB2;
using Cydevex.JukeDoX4.Documents.EPUB3;
using Cydevex.JukeDoX4.Documents.Interaction;
using Cydevex.JukeDoX4.Documents.PDF;
using Cydevex.JukeDoX4.Documents.Pptx;
using Cydevex.JukeDoX4.Documents.Setting;
using Cydevex.JukeDoX4.Documents.Text;
using Cydevex.Documents.Editor;
using Cydevex.Documents.EPUB2;
using Cydevex.Documents.EPUB3;
using Cydevex.Documents.PDF;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.JukeDoX.Dialog;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.FileList.Factory;
using Cydevex.JukeDoX.FileList.MRU;
using Cydevex.JukeDoX.FileList.Setting;
using Cydevex.Voices.TokenHandlers;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Cydevex.JukeDoX4.Documents;

/// <summary>
/// The module provides Prism registration and initialization through IModule, plus startup hooks
/// through IInitializer and shutdown hooks through IFinalizer.
/// </summary>
public sealed class DocumentModule : IModule, IStaticModule, IInitializer, IFinalizer
{
    /// <inheritdoc />
    public bool CanFinalize(IContainerProvider containerProvider)
    {
        // A missing list, no open items or a missing dialog service lets the application close
        // without asking.
        var fileList = containerProvider.Resolve<FileListItemCollection>();
        if (fileList is null) return true;

        // A snapshot array is taken so filtering and saving work on a fixed set of items, even if
        // the collection changes while the dialog is open.
        var items = fileList.ToArray();
        if (items is null or { Length: 0 }) return true;

        // The dialog service is resolved only when at least one item is open.
        var saveConfirmService = containerProvider.Resolve<SaveConfirmOnCloseDialogService>();
        if (saveConfirmService is null) return true;

        // Only items whose data reports a modification are offered; unloaded items (null
        // Data.Value) are skipped.
        var saveFiles = items.Where(x => x.Data.Value is { Modified.Value: true })
                             .Select(x => new UnsavedFile(x))
                             .ToArray();

        // When no item is modified, closing goes ahead without showing the dialog.
        if (saveFiles.Length == 0) return true;

        // A default result means the dialog was cancelled, so closing is refused and nothing is
        // saved.
        var result = saveConfirmService.Show(saveFiles);
        if (result == default) return false;

        // Only files marked Save are written; the rest are discarded when closing goes ahead.
        var saveTargetFiles = saveFiles.Where(a => a.Option.Value is FinishSaveOption.Save);
        // Example: with modified files A, B and C, where only A is marked Save, only A's Save runs
        // before closing is allowed.
        foreach (var saveTargetFile in saveTargetFiles)
        {
            // Saving goes through the file list item that the UnsavedFile wraps, not through the
            // dialog entry itself.
            saveTargetFile.FileListItem.Save();
        }

        return true;
    }

    /// <inheritdoc />
    public void Finalize(IContainerProvider containerProvider)
    {
        // Runs after CanFinalize allowed closing, so the open list and recent list are persisted
        // last.
        containerProvider.Resolve<IFileListSaveService>()
                         .Save();

        // The recent list is saved after the open-file list, using the same singleton that was
        // loaded at startup.
        containerProvider.Resolve<MostRecentlyUsed>()
                         .Save();
    }

    /// <inheritdoc />
    public async void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
    {
        // The recent list is awaited first; the file list load is started without waiting, so the
        // window may show before it is filled.
        await containerProvider.Resolve<MostRecentlyUsed>()
                               .LoadAsync(CancellationToken.None);

        // Because the method is async void, its caller regains control at the first await that
        // does not complete at once. This line and the region registration below therefore run
        // only after MostRecentlyUsed has finished loading, which may be after the window is
        // shown.
        containerProvider.Resolve<IFileListLoadService>()
                         .LoadAsync(CancellationToken.None)
                         .FireAndForget();

        // If no region manager is resolved, the view is not registered. The type name is fully
        // qualified because, inside this namespace, a bare FileList resolves to the namespace of
        // the same name.
        containerProvider.Resolve<IRegionManager>()?
                         .RegisterViewWithRegion("FileListRegion", typeof(Cydevex.JukeDoX4.Documents.FileList.FileList));
    }

    /// <inheritdoc />
    public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
    {
    }

    /// <inheritdoc />
    public void OnInitialized(IContainerProvider containerProvider)
    {
        // 設定画面
        containerProvider.Resolve<ISettingViewRegistrator>().Register(
            cp => new SettingViewDescriptor("テキスト読み込み設定", SettingViewGroup.None, 100, "TextSettingView", false, AlwaysTrueAvailability.Instance),
            cp => new SettingViewDescriptor("PDF読み込み設定", SettingViewGroup.None, 101, "PdfSettingView", false, AlwaysTrueAvailability.Instance),
            cp => new SettingViewDescriptor("Epub2読み込み設定", SettingViewGroup.None, 102, "Epub2SettingView", false, AlwaysTrueAvailability.Instance),
            cp => new SettingViewDescriptor("Epub3読み込み設定", SettingViewGroup.None, 103, "Epub3SettingView", false, AlwaysTrueAvailability.Instance));
    }

    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<DocumentModule>("ドキュメントプラグイン");

    /// <inheritdoc />
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // The file list and dialogs are registered first, followed by one group of loaders per
        // format.
        RegisterFileList(containerRegistry);
        RegisterDialogs(containerRegistry);
        // Each loader is registered under the same IDocumentDataLoader interface, so all are
        // resolved together as alternatives.
        RegisterTextLoaders(containerRegistry);
        RegisterPdfLoaders(containerRegistry);
        RegisterEpubLoaders(containerRegistry);
        RegisterPptxLoaders(containerRegistry);
        RegisterDaisyLoaders(containerRegistry);
        RegisterDocxLoaders(containerRegistry);
        RegisterXlsxLoaders(containerRegistry);
        RegisterEmlLoaders(containerRegistry);
    }

    /// <summary>
    /// Registers the stored options and the singletons that hold the open-file list, the selection,
    /// the editor, the recent list and the play-list persistence.
    /// </summary>
    internal static void RegisterFileList(IContainerRegistry cr)
    {
        // Both option types are stored as JSON, each through its owner type.
        cr.RegisterJsonOption<FileListOption, FileListOptionOwner>();
        cr.RegisterJsonOption<DocumentLoadOption, DocumentLoadOptionOwner>();
        cr.RegisterSingleton<FileListItemCollection>();
        cr.RegisterSingleton<FileListSelector>();
        cr.RegisterSingletonEx<DocumentSelector, DocumentSelector, IDocumentContext>();
        cr.RegisterSingletonEx<DocumentEditor, DocumentEditor, IDocumentEditor>();
        // FileDataLoaderProvider and FileListItemFactory are singletons, so every file list item
        // is created and loaded through the same instances.
        cr.RegisterSingleton<FileDataLoaderProvider>();
        cr.RegisterSingleton<FileListItemFactory>();
        cr.RegisterSingleton<MostRecentlyUsed>();
        cr.RegisterSingleton<IModifiedFileSerializer, ModifiedFileSerializer>();
        // TextDocumentCreator accepts only ".txt" and ".csv" extensions, so it is the sole creator
        // of new documents registered here.
        cr.RegisterSingleton<IDocumentCreator, TextDocumentCreator>();
        // PlayListService is registered together with IFileListSaveService and
        // IFileListLoadService, the two services that Finalize and InitializeBeforeShowMainWindow
        // resolve.
        cr.RegisterSingletonEx<PlayListService, IFileListSaveService, IFileListLoadService>();
        cr.RegisterSingleton<FileListService>();
        cr.RegisterSingleton<FileListItemService>();
    }

    /// <summary>
    /// The windows the file list and the loaders ask the user through.
    /// </summary>
    internal static void RegisterDialogs(IContainerRegistry cr)
    {
        cr.RegisterSingleton<IDocumentSaveFileDialog, DocumentSaveFileDialog>();
        cr.RegisterSingleton<IDocumentReloadDialog, DocumentReloadDialog>();
        cr.RegisterSingleton<IPasswordUserInteraction, PasswordUserInteraction>();
        cr.RegisterSingleton<IRetryUserInteraction, RetryUserInteraction>();
        // The service is registered under its concrete type, which is the type CanFinalize
        // resolves.
        cr.RegisterSingleton<SaveConfirmOnCloseDialogService>();
        cr.RegisterSingleton<DocumentRubyDialogService>();
        cr.RegisterSingletonEx<RubyDialogService, RubyDialogService, IRubyDialogService>();
    }

    internal static void RegisterTextLoaders(IContainerRegistry cr)
    {
        // TextDocumentLoader reads this setting through IOptionsMonitor and takes AllowOverWrite
        // from CurrentValue on each compatibility check, so a changed setting applies to the next
        // file checked.
        cr.RegisterJsonOption<TextDocumentLoaderSetting, TextDocumentLoaderSettingOwner>();
        // The plain text loader claims only existing files with the ".txt" extension; CSV files
        // are left to the next loader.
        cr.RegisterSingleton<IDocumentDataLoader, TextDocumentLoader>();
        cr.RegisterSingleton<IDocumentDataLoader, CsvDocumentLoader>();
    }

    internal static void RegisterPdfLoaders(IContainerRegistry cr)
    {
        cr.RegisterJsonOption<PdfLoadSetting, PdfLoadSettingOwner>();
        // The PDF loader is registered after its JSON setting, matching the order used by the
        // other formats that have settings.
        cr.RegisterSingleton<IDocumentDataLoader, PdfDocumentLoader>();
    }

    internal static void RegisterEpubLoaders(IContainerRegistry cr)
    {
        // Each EPUB version has its own setting and its own loader, so the two are configured
        // separately.
        cr.RegisterJsonOption<Epub2LoadSetting, Epub2LoadSettingOwner>();
        cr.RegisterSingleton<IDocumentDataLoader, Epub2TextDocumentLoader>();
        cr.RegisterJsonOption<Epub3LoadSetting, Epub3LoadSettingOwner>();
        cr.RegisterSingleton<IDocumentDataLoader, Epub3TextDocumentLoader>();
    }

    internal static void RegisterPptxLoaders(IContainerRegistry cr)
    {
        cr.RegisterJsonOption<PptxDocumentLoadSetting, PptxDocumentLoadSettingOwner>();
        cr.RegisterSingleton<IDocumentDataLoader, PptxDocumentLoader>();
        // The caption tag is read aloud through its token handler, which replaces the caption
        // with the text after the switch.
        cr.RegisterSingleton<ITag, SCaptionTag>();
        // The tag and its token handler are registered as a pair under ITag and ITokenHandler,
        // next to the PowerPoint loader.
        cr.RegisterSingleton<ITokenHandler, SCaptionTagTokenHandler>();
    }

    internal static void RegisterDaisyLoaders(IContainerRegistry cr)
    {
        // The DAISY loaders have no setting registered here.
        cr.RegisterSingleton<IDocumentDataLoader, Daisy2TextDocumentLoader>();
        cr.RegisterSingleton<IDocumentDataLoader, Daisy3TextDocumentLoader>();
    }

    internal static void RegisterDocxLoaders(IContainerRegistry cr)
    {
        // The Docx setting is registered before its loader so the loader can receive its options.
        cr.RegisterJsonOption<DocxLoaderSetting, DocxLoaderSettingOwner>();
        cr.RegisterSingleton<IDocumentDataLoader, DocxAsTextLoader>();
    }

    internal static void RegisterXlsxLoaders(IContainerRegistry cr)
    {
        // The Excel loader is registered without a setting.
        cr.RegisterSingleton<IDocumentDataLoader, TableXlsxDocumentLoader>();
    }

    internal static void RegisterEmlLoaders(IContainerRegistry cr)
    {
        // The mail loader is registered without a setting.
        cr.RegisterSingleton<IDocumentDataLoader, EmlDocumentLoader>();
    }
}
