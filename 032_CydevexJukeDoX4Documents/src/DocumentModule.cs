using System;
using System.Linq;
using System.Threading;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Modularity;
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
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.FileList.MRU;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Cydevex.JukeDoX4.Documents;

public sealed class DocumentModule : IModule, IStaticModule, IInitializer, IFinalizer
{
    /// <inheritdoc />
    public bool CanFinalize(IContainerProvider containerProvider)
    {
        // A missing list, no open items or a missing dialog service lets the application close
        // without asking.
        var fileList = containerProvider.Resolve<FileListItemCollection>();
        if (fileList is null) return true;

        var items = fileList.ToArray();
        if (items is null or { Length: 0 }) return true;

        var saveConfirmService = containerProvider.Resolve<SaveConfirmOnCloseDialogService>();
        if (saveConfirmService is null) return true;

        // Only items whose data reports a modification are offered; unloaded items (null
        // Data.Value) are skipped.
        var saveFiles = items.Where(x => x.Data.Value is { Modified.Value: true })
                             .Select(x => new UnsavedFile(x))
                             .ToArray();

        if (saveFiles.Length == 0) return true;

        // A default result means the dialog was cancelled, so closing is refused and nothing is
        // saved.
        var result = saveConfirmService.Show(saveFiles);
        if (result == default) return false;

        // Only files marked Save are written; the rest are discarded when closing goes ahead.
        var saveTargetFiles = saveFiles.Where(a => a.Option.Value is FinishSaveOption.Save);
        foreach (var saveTargetFile in saveTargetFiles)
        {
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

        containerProvider.Resolve<IFileListLoadService>()
                         .LoadAsync(CancellationToken.None)
                         .FireAndForget();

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
    }

    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<DocumentModule>("ドキュメントプラグイン");

    /// <inheritdoc />
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Each loader is registered under the same IDocumentDataLoader interface, so all are
        // resolved together as alternatives.
        RegisterDaisyLoaders(containerRegistry);
        RegisterDocxLoaders(containerRegistry);
        RegisterXlsxLoaders(containerRegistry);
        RegisterEmlLoaders(containerRegistry);
    }

    internal static void RegisterDaisyLoaders(IContainerRegistry cr)
    {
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
        cr.RegisterSingleton<IDocumentDataLoader, TableXlsxDocumentLoader>();
    }

    internal static void RegisterEmlLoaders(IContainerRegistry cr)
    {
        cr.RegisterSingleton<IDocumentDataLoader, EmlDocumentLoader>();
    }
}
