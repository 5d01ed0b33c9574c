/*
 * Holds the reactive state behind choosing a save folder and a file-name template for a recording.
 * The constructor derives the folder-save flag and the simple and detailed default templates from
 * the chapter, table and splitter options, and seeds the save folder from the stored setting.
 * CalcFileName turns the current units and template into per-unit name samples, and UpdateSetting
 * writes the folder back. Every subscription is added to _d, so disposing the instance detaches it
 * from the option objects it observes.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Reactive;
using Cydevex.JukeDoX4.Recording.Options.Chapter;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;

namespace Cydevex.JukeDoX4.Recording.Options.Folder;

[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed partial class RecordingSaveFolderOption : IDisposable
{
    private readonly RecordingSaveItem _item;
    private readonly RecordingFormatOption _formatOption;
    private readonly Setting.RecordingSettingOwner _proxy;
    private readonly Extensions.Interaction.IShell _shell;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public RecordingSaveFolderOption(RecordingSaveItem item, RecordingChapterOption chapterOption, Table.RecordingTableOption tableOption, Splitting.RecordingSplitterOption splitterOption, RecordingFormatOption formatOption, Setting.RecordingSettingOwner proxy, Extensions.Interaction.IShell shell)
    {
        _item = item;
        _formatOption = formatOption;
        _proxy = proxy;
        _shell = shell;

        // Must be assigned before the next statement, because GetTemplateVariable reads it while
        // building the initial sample list.
        FileTemplateVariables = RecordingFileTemplateVariable.GetVariables().ToList().AsReadOnly();
        SampleFileTemplateVariables = item.RecordingItems
            .Select(GetTemplateVariable)
            .ToReadOnlyReactivePropertySlim(GetTemplateVariable(item.RecordingItems.Value))
            .AddTo(_d);

        // True for any table option other than All.
        var table = tableOption.TableRecordingSplitOption
            .Select(x => x != Table.TableRecordingSplitOption.All)
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);

        IsFolderSaveMode = Observables.AnyTrue(
            chapterOption.EnablePerChapter, 
            table, 
            splitterOption.EnableSplitting 
        )
        .ToReadOnlyReactivePropertySlim()
        .AddTo(_d);
        
        // Computed once from the setting current at construction; later changes to the setting do
        // not move this folder.
        SaveFolder = new ReactivePropertySlim<string>(GetSaveFolder(item.DocumentOrigin, proxy.CurrentValue)).AddTo(_d);

        // Re-evaluated whenever any of the three inputs changes, and seeded with the current
        // values so it holds a template before the first emission.
        SimpleFileNameTemplate = Observable.CombineLatest(
            chapterOption.EnablePerChapter,
            tableOption.TableRecordingSplitOption,
            splitterOption.EnableSplitting,
            GetSimpleFileNameTemplate
            ).ToReadOnlyReactivePropertySlim(GetSimpleFileNameTemplate(
            chapterOption.EnablePerChapter.Value, 
            tableOption.TableRecordingSplitOption.Value, 
            splitterOption.EnableSplitting.Value)).AddTo(_d);

        DetailedFileNameTemplate = Observable.CombineLatest(
            chapterOption.EnablePerChapter,
            tableOption.TableRecordingSplitOption,
            splitterOption.EnableSplitting,
            GetDetailedNameTemplate
            ).ToReadOnlyReactivePropertySlim(GetDetailedNameTemplate(
            chapterOption.EnablePerChapter.Value,
            tableOption.TableRecordingSplitOption.Value,
            splitterOption.EnableSplitting.Value)).AddTo(_d);

        // Copied only once; afterwards it follows the defaults only through SetSimpleNameTemplate
        // or SetDetailedNameTemplate.
        SaveFolderNameTemplate = new ReactivePropertySlim<string>(SimpleFileNameTemplate.Value).AddTo(_d);
        SaveSample = new ReactivePropertySlim<IReadOnlyList<FolderSaveSample>>(Array.Empty<FolderSaveSample>()).AddTo(_d);
        OpenExplorerOnFinite = new ReactivePropertySlim<bool>(false).AddTo(_d);

        // Checked against the disk each time SaveFolder changes, not when the disk changes later.
        OverWriting = SaveFolder
            .Select(System.IO.Directory.Exists)
            .ToReadOnlyReactivePropertySlim(System.IO.Directory.Exists(SaveFolder.Value))
            .AddTo(_d);
    }
    public IReadOnlyReactiveProperty<bool> IsFolderSaveMode { get; }

    public IReadOnlyList<RecordingFileTemplateVariable> FileTemplateVariables { get; }

    public IReadOnlyReactiveProperty<IReadOnlyList<RecordingFileTemplateVariableWithSample>> SampleFileTemplateVariables { get; }

    public ReactivePropertySlim<string> SaveFolder { get; }
    public ReactivePropertySlim<string> SaveFolderNameTemplate { get; }
    public ReactivePropertySlim<IReadOnlyList<FolderSaveSample>> SaveSample { get; }
    public ReactivePropertySlim<bool> OpenExplorerOnFinite { get; }
    public ReadOnlyReactivePropertySlim<bool> OverWriting { get; }

    public ReadOnlyReactivePropertySlim<string> SimpleFileNameTemplate { get; }
    public ReadOnlyReactivePropertySlim<string> DetailedFileNameTemplate { get; }

    /// <summary>
    /// With an empty SaveFolderBase the user's Music folder is the base, and the document's file
    /// name without extension becomes a subfolder, for example "Report.docx" under "D:\Rec" gives
    /// "D:\Rec\Report". An existing but empty folder is used as is; one that holds any entry is
    /// passed through EnsureNotExists.
    /// </summary>
    private DirectoryPath GetSaveFolder(DocumentOrigin documentOrigin, Setting.RecordingSetting recordingSetting)
    {
        var n = documentOrigin.FileNameWithoutExtension;
        var p = (DirectoryPath)recordingSetting.SaveFolderBase;
        if (p.ToString().IsNullOrEmpty())
        {
            p = (DirectoryPath)new Extensions.Location.SpecialPath(Environment.SpecialFolder.MyMusic, "").Path;
        }
        var pp = p.GetSubDirectory(n);

        // ファイルもしくはフォルダが存在していたら、
        if (pp.Exists() && pp.EnumerateFileSystemEntries().Any())
        {
            var aaa = pp.EnsureNotExists();
            return aaa;
        }
        else
        {
            return pp;
        }
    }
    public void SelectFolder(DirectoryPath path)
    {
        SaveFolder.Value = path;
    }
    /// <summary>
    /// The samples are a snapshot, so this must be called again after the items, folder, template
    /// or codec change.
    /// </summary>
    public void CalcFileName()
    {
        SaveSample.Value = Convert(_item.RecordingItems.Value, SaveFolder.Value, SaveFolderNameTemplate.Value, _formatOption.SelectedCodec.Value);
    }

    public void SetSimpleNameTemplate()
    {
        SaveFolderNameTemplate.Value = SimpleFileNameTemplate.Value;
    }
    public void SetDetailedNameTemplate()
    {
        SaveFolderNameTemplate.Value = DetailedFileNameTemplate.Value;
    }
    /// <summary>
    /// Chapter splitting wins over table splitting; with chapters off and PerCell selected the
    /// template is "&lt;i&gt;-&lt;t&gt;-&lt;tcp&gt;".
    /// </summary>
    private string GetSimpleFileNameTemplate(bool chapter, Table.TableRecordingSplitOption table, bool split)
    {
        if (chapter)
        {
            return "<i>-<c>";
        }
        else if (table == Table.TableRecordingSplitOption.PerTable)
        {
            return "<i>-<t>";
        }
        else if (table == Table.TableRecordingSplitOption.PerCell)
        {
            return "<i>-<t>-<tcp>";
        }
        else
        {
            return "<i>-<f>";
        }
    }

    public string GetDetailedNameTemplate(bool chapter, Table.TableRecordingSplitOption table, bool split)
    {
        if (chapter)
        {
            return "<i>-<f>-<ci>-<c>";
        }
        else if (table == Table.TableRecordingSplitOption.PerTable)
        {
            return "<i>-<f>-<ti>-<t>";
        }
        else if (table == Table.TableRecordingSplitOption.PerCell)
        {
            return "<i>-<f>-<ti>-<t>@<tcp>";
        }
        else
        {
            return "<i>-<f>";
        }
    }
    /// <summary>
    /// Samples come from the first unit only; with no units the list is empty.
    /// </summary>
    private IReadOnlyList<RecordingFileTemplateVariableWithSample> GetTemplateVariable(IReadOnlyList<RecordingUnit> items)
    {
        if(items.IsEmpty())
        {
            return Array.Empty<RecordingFileTemplateVariableWithSample>();
        }
        else
        {
            return FileTemplateVariables
                .Select(x => new RecordingFileTemplateVariableWithSample(x, items[0]))
                .ToArray()
                .ToReadOnlyList();
        }
    }

    /// <summary>
    /// Keeps the order of the units, pairing each unit with its name built from the template, the
    /// variables and the codec.
    /// </summary>
    private IReadOnlyList<FolderSaveSample> Convert(IReadOnlyList<RecordingUnit> items, string folder, string template, Extensions.Audio.Recording.ICodec codec)
    {
        var aaa = items.Select(x => new FolderSaveSample(x.GetFileName(template, FileTemplateVariables, codec), x));
        return aaa.ToArray().ToReadOnlyList();
    }

    [IgnoreDataMember]
    private bool disposedValue;

    public void ShowExplorer()
    {
        _shell.OpenFolder((DirectoryPath)SaveFolder.Value);
    }
    /// <summary>
    /// A null or empty folder leaves the setting unchanged; otherwise the Directory() of the chosen
    /// path becomes the base that GetSaveFolder later extends with the document name.
    /// </summary>
    public void UpdateSetting()
    {
        var b = SaveFolder.Value;
        if (b != null && b.Length > 0)
        {
            var p = b.AsDirectoryPath();
            var aaa = p.Directory();
            _proxy.SaveFolderBase = aaa;
        }
    }
}
