using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.xdoc2txt;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Windows.IO;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.FileList.Factory;
using Cydevex.JukeDoX.FileList.Setting;
using Cydevex.JukeDoX4.Documents;
using Cydevex.JukeDoX4.Documents.Setting;
using Cydevex.JukeDoX4.Documents.Text;
using Cydevex.JukeDoX4.Documents.xdoc2txt;
using Cydevex.JukeDoX4.Documents.xdoc2txt.Setting;
using Prism.DryIoc;
using Prism.Ioc;

namespace JukeDoX4.Tests.FileList;

/// <summary>
/// The documents module's file list and loaders and the xdoc2txt module in one container, as the
/// start builds them, with every file kept under one folder and the user's answers given by the
/// test. Two hosts on the same folder are two runs of the program.
/// </summary>
internal sealed class FileListHost
{
    static FileListHost()
    {
        // FileListOption's default new-file folder is the user's documents folder, which a Linux
        // account may lack; the temp folder stands in for it.
        if (string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)))
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetTempPath());
    }

    public FileListHost(string folder, XDoc2TxtMode mode = XDoc2TxtMode.Normal, bool allowOverWrite = false, int recentCapacity = 10)
    {
        Answers = new UserAnswers(Path.Combine(folder, "saved"));
        var container = new DryIocContainerExtension();
        container.ConfigureJsonOption(Path.Combine(folder, "setting.json"));
        DocumentModule.RegisterFileList(container);
        DocumentModule.RegisterTextLoaders(container);
        DocumentModule.RegisterPdfLoaders(container);
        DocumentModule.RegisterEpubLoaders(container);
        DocumentModule.RegisterPptxLoaders(container);
        DocumentModule.RegisterDaisyLoaders(container);
        DocumentModule.RegisterDocxLoaders(container);
        DocumentModule.RegisterXlsxLoaders(container);
        DocumentModule.RegisterEmlLoaders(container);
        new XDoc2TextModule().RegisterTypes(container);
        container.RegisterInstance<IDocumentSaveFileDialog>(Answers);
        container.RegisterInstance<IDocumentReloadDialog>(Answers);
        container.RegisterInstance<IPasswordUserInteraction>(Answers);
        container.RegisterInstance<IRetryUserInteraction>(Answers);
        container.RegisterSingleton<IPathExtractor, WindowsPathExtractor>();

        container.Resolve<FileListOptionOwner>().CurrentValue = new FileListOption
        {
            NewFileFolder = new SpecialPath(Path.Combine(folder, "new")),
            DefaultPlayList = new SpecialPath(Path.Combine(folder, "jukedox4.playlist")),
            MostRecentlyUsedList = new SpecialPath(Path.Combine(folder, "jukedox4.mru")),
            MostRecentlyUsedCollectionCapacity = recentCapacity,
        };
        container.Resolve<DocumentLoadOptionOwner>().CurrentValue = new DocumentLoadOption
        {
            TempDirectory = new SpecialPath(Path.Combine(folder, "loading")),
            ModifyingDirectory = new SpecialPath(Path.Combine(folder, "working")),
        };
        container.Resolve<XDoc2TxtOptionOwner>().CurrentValue = new XDoc2TxtOption { Mode = mode };
        container.Resolve<TextDocumentLoaderSettingOwner>().CurrentValue = new TextDocumentLoaderSetting { AllowOverWrite = allowOverWrite };
        Container = container;
    }

    public IContainerExtension Container { get; }

    public UserAnswers Answers { get; }

    public FileListItemFactory Factory => Container.Resolve<FileListItemFactory>();

    public FileListItemCollection List => Container.Resolve<FileListItemCollection>();

    /// <summary>
    /// Waits for work the file list starts without awaiting it, such as a reload.
    /// </summary>
    public static async Task WaitUntil(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(50);
        Assert.True(condition());
    }

    /// <summary>
    /// Runs an action and waits for the async handlers it starts without awaiting them, such as the
    /// chapter selector's copies between the editor and its chapters, which the window's dispatcher
    /// finishes before it takes the next input.
    /// </summary>
    public static async Task<T> RunToIdle<T>(Func<T> action)
    {
        var handlers = new HandlerCount();
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(handlers);
        T result;
        try { result = action(); }
        finally { SynchronizationContext.SetSynchronizationContext(previous); }

        if (result is Task task) await task;
        await WaitUntil(() => handlers.Idle);
        return result;
    }
}

/// <summary>
/// Counts the async void methods started under it, and under the work posted to it, until they end.
/// </summary>
internal sealed class HandlerCount : SynchronizationContext
{
    private int _running;

    public bool Idle => Volatile.Read(ref _running) == 0;

    public override void OperationStarted() => Interlocked.Increment(ref _running);

    public override void OperationCompleted() => Interlocked.Decrement(ref _running);

    public override void Post(SendOrPostCallback d, object? state) => ThreadPool.QueueUserWorkItem(_ =>
    {
        SetSynchronizationContext(this);
        try { d(state); }
        finally { SetSynchronizationContext(null); }
    });
}

/// <summary>
/// What the user answers in the dialogs: save files go to one folder, reloads take the set choice,
/// and no password is given.
/// </summary>
internal sealed class UserAnswers(string saveFolder)
    : IDocumentSaveFileDialog, IDocumentReloadDialog, IPasswordUserInteraction, IRetryUserInteraction
{
    public string SaveFolder { get; } = saveFolder;

    public List<string> AskedFileNames { get; } = [];

    public ReloadOption ReloadChoice { get; set; } = ReloadOption.Reload;

    public FilePath? GetSaveFile(DirectoryPath directory, string fileName)
    {
        AskedFileNames.Add(fileName);
        Directory.CreateDirectory(SaveFolder);
        return Path.Combine(SaveFolder, fileName);
    }

    public ReloadOption Confirm(DocumentOrigin documentOrigin, FilePath savePath) => ReloadChoice;

    public string GetPassword(string title, string description) => null!;

    public bool Retry(string message) => false;
}
