/*
 * Connects a RecordingModel and a RecordingSettingOwner to the recording-settings dialog through
 * reactive properties and commands for Prism. The splitter editor fields (name, text, list, regex
 * and three flags) are combined into candidate TextSplitter, TextListSplitter and RegexSplitter
 * values. Each Add command is enabled only while the model's CanAddSlitter accepts its candidate,
 * and the Reset pulse makes that check run again after an add. Choosing an existing splitter in
 * SelectedSplitter copies its fields back into the editors. Record runs Save, which can ask before
 * overwriting, awaits Model.Save, then may show a toast and close the dialog; closing the dialog
 * disposes the model.
 */
using Microsoft.Extensions.Primitives;
using Microsoft.Toolkit.Uwp.Notifications;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.JukeDoX4.Recording.Options.Splitting;
using Cydevex.JukeDoX4.Recording.Setting;
using Cydevex.SourceGenerators.Disposable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;

namespace Cydevex.JukeDoX4.Recording.Dialog;

[Disposable("_d")]
public sealed partial class RecordingDialogViewModel
    : BindableBase, IDialogAware
{
    /// <summary>
    /// Most of the properties and subscriptions built in the constructor are tied to this container
    /// through AddTo. SplitterViewModels, SplitterTextList and SplitterTestResult are not added to
    /// it.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    public string Title { get; } = "録音設定";

    public RecordingModel Model { get; }

    public ReadOnlyReactivePropertySlim<bool> IsRunning { get; }

    public ReadOnlyReactivePropertySlim<bool> ShowRecordButton { get; }

    public ReadOnlyReactivePropertySlim<bool> ShowCancelButton { get; }

    public ReactivePropertySlim<RecordingSplitterViewModel?> SelectedSplitter { get; }

    public ReadOnlyReactiveCollection<RecordingSplitterViewModel> SplitterViewModels { get; }

    public ReactivePropertySlim<int> SplitterEditTab { get; }

    public ReactivePropertySlim<string> SplitterName { get; }

    public ReactivePropertySlim<string> SplitterText { get; }
    public ReactiveCollection<string> SplitterTextList { get; }

    public ReactivePropertySlim<string> SplitterTextListNewItem { get; }

    public ReactivePropertySlim<string> SplitterRegex { get; }

    public ReactivePropertySlim<bool> CutAtStart { get; }
    public ReactivePropertySlim<bool> CutAtEnd { get; }

    public ReactivePropertySlim<bool> Merge { get; }

    public ReactivePropertySlim<Unit> Reset { get; set; }

    public ReadOnlyReactivePropertySlim<TextSplitter?> TextSplitter { get; }

    public ReadOnlyReactivePropertySlim<TextListSplitter?> TextListSplitter { get; }

    public ReadOnlyReactivePropertySlim<RegexSplitter?> RegexSplitter { get; }

    private static readonly string InitialSplitterTestText = """
        区切り録音のテスト文章です。
        このテキストは自由に書き換えることができます。

        区切りが想定通りの動作をするか検証してみましょう。


        ・箇条書き1
        ・箇条書き2
        ・箇条書き3

        分割ボタンを押すことで、分割テスト結果を実行することができます。
        """;

    public ReactivePropertySlim<string> SplitterTestText { get; }

    public ReactiveCommand SplitterTest { get; }
    public ReactiveCollection<string> SplitterTestResult { get; }

    public ReactivePropertySlim<bool> NotifyOnFinished { get; }
    public ReactivePropertySlim<bool> CloseOnFinished { get; }
    public ReactivePropertySlim<bool> ConfirmOnOverWrite { get; }

    public ReactiveCommand FixFilePath { get; }
    public ReactiveCommand SelectFile { get; }
    public ReactiveCommand OpenFile { get; }
    public ReactiveCommand SimpleTemplate { get; }
    public ReactiveCommand DetailedTemplate { get; }

    public ReactiveCommand FixFolderPath { get; }
    public ReactiveCommand SelectFolder { get; }
    public ReactiveCommand OpenFolder { get; }
    public ReactiveCommand CalcSample { get; }

    public ReactiveCommand AddTextListItem { get; }
    public ReactiveCommand RemoveTextListItem { get; }
    public ReactiveCommand ClearTextListItem { get; }

    public ReactiveCommand AddTextSplitter { get; }
    public ReactiveCommand AddTextListSplitter { get; }
    public ReactiveCommand AddRegexSplitter { get; }
    public ReactiveCommand SaveSplitters { get; }

    public ReactiveCommand Record { get; }
    public ReactiveCommand Cancel { get; }
    public ReactiveCommand Close { get; }

    /// <summary>
    /// Prism asks this before it closes the dialog. It refuses while BusyNotifier reports busy, so
    /// the dialog stays open during a recording or save.
    /// </summary>
    public bool CanCloseDialog()
    {
        return !Model.BusyNotifier.IsBusy;
    }

    /// <summary>
    /// The model handed to the constructor is disposed here, so its lifetime ends with the dialog.
    /// </summary>
    public void OnDialogClosed()
    {
        Model.Dispose();
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }

    public RecordingDialogViewModel(RecordingModel model, RecordingSettingOwner setting)
    {
        Model = model;

        IsRunning = Model.BusyNotifier.ToReadOnlyReactivePropertySlim().AddTo(_d);

        
#pragma warning disable RMG079 // Non-readonly field used in reactive workflow whose source was not detected.
        // Tab index picked by OnNext: 0 for text, 1 for text list, 2 for regex. When the tab is
        // already 3, OnNext leaves it there.
        SplitterEditTab = new ReactivePropertySlim<int>(0).AddTo(_d);
        SelectedSplitter = new ReactivePropertySlim<RecordingSplitterViewModel?>().AddTo(_d);
#pragma warning restore RMG079 // Non-readonly field used in reactive workflow whose source was not detected.

        // Each splitter in the model's collection is wrapped in a RecordingSplitterViewModel that
        // also gets the SplitterOption. The projected collection follows adds and removes in the
        // source.
        SplitterViewModels = Model.SplitterOption.Splitters
            .ToReadOnlyReactiveCollection(splitter => new RecordingSplitterViewModel(splitter, Model.SplitterOption));

        SplitterName = new ReactivePropertySlim<string>("新しい区切り").AddTo(_d);
        SplitterText = new ReactivePropertySlim<string>("").AddTo(_d);
        SplitterTextList = new();
        SplitterTextListNewItem = new ReactivePropertySlim<string>("").AddTo(_d);
        SplitterRegex = new ReactivePropertySlim<string>("").AddTo(_d);

        CutAtStart = new ReactivePropertySlim<bool>().AddTo(_d);
        CutAtEnd = new ReactivePropertySlim<bool>(true).AddTo(_d);
        Merge = new ReactivePropertySlim<bool>(true).AddTo(_d);

        // Copies the list to a new array on every collection change, so CombineLatest subscribers
        // get a fresh snapshot. The seed is the list's contents at construction time, which is
        // empty.
        var splitterTexts = SplitterTextList.CollectionChangedAsObservable().Select(_ => SplitterTextList.ToArray()).ToReadOnlyReactivePropertySlim<IReadOnlyList<string>>(SplitterTextList.ToArray()).AddTo(_d);
        // Built again whenever any of the five inputs changes. ToTextSplitter returns null while
        // the name or the text is empty.
        TextSplitter = SplitterName.CombineLatest(SplitterText, CutAtStart, CutAtEnd, Merge, ToTextSplitter).ToReadOnlyReactivePropertySlim().AddTo(_d);
        TextListSplitter = SplitterName.CombineLatest(splitterTexts, CutAtStart, CutAtEnd, Merge, ToTextListSplitter).ToReadOnlyReactivePropertySlim().AddTo(_d);
        RegexSplitter = SplitterName.CombineLatest(SplitterRegex, CutAtStart, CutAtEnd, Merge, ToRegexSplitter).ToReadOnlyReactivePropertySlim().AddTo(_d);

        SplitterTestText = new ReactivePropertySlim<string>(InitialSplitterTestText).AddTo(_d);
        SplitterTestResult = [];
        // Enabled only while at least one splitter is selected and the test text is not empty.
        // initialValue true keeps it enabled until the first combined value arrives.
        SplitterTest = model.SplitterOption.SelectedSplitters.CombineLatest(SplitterTestText,
                (s, t) => s.Any() && t.IsNotNullOrEmpty())
            .ToReactiveCommand(initialValue: true)
            .WithSubscribe(TestSplitter)
            .AddTo(_d);

        // Kept in step with the setting object both ways, so toggling these in the dialog changes
        // the stored setting.
        NotifyOnFinished = setting.ToReactivePropertySlimAsSynchronized(x => x.NotifyOnFinished)
            .AddTo(_d);
        CloseOnFinished = setting.ToReactivePropertySlimAsSynchronized(x => x.CloseOnFinished)
            .AddTo(_d);
        ConfirmOnOverWrite = setting.ToReactivePropertySlimAsSynchronized(x => x.ConfirmOnOverWrite)
            .AddTo(_d);

        // RaiseLatestValueOnSubscribe makes Reset emit as soon as it is subscribed, so the
        // CombineLatest calls that use it produce a first value. The mode has no
        // DistinctUntilChanged, so setting Unit.Default again still raises a notification.
        Reset = new ReactivePropertySlim<Unit>(Unit.Default, ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);

        // ShowRecordButton and ShowCancelButton are always opposites of Model.CanCancel, so the
        // view shows exactly one of the two buttons.
        ShowRecordButton = Model.CanCancel
            .Select(x => !x)
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        ShowCancelButton = Model.CanCancel
            .Select(x => x)
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        // Enabled only while the chosen file would be overwritten; it starts enabled until
        // OverWriting emits.
        FixFilePath = Model.SaveFileOption.OverWriting
            .ToReactiveCommand(initialValue: true)
            .WithSubscribe(OnFixFilePath)
            .AddTo(_d);
        SelectFile = new ReactiveCommand()
            .WithSubscribe(OnSelectFile)
            .AddTo(_d);
        OpenFile = new ReactiveCommand()
            .WithSubscribe(Model.SaveFileOption.ShowExplorer)
            .AddTo(_d);
        SimpleTemplate = new ReactiveCommand()
            .WithSubscribe(model.SaveFolderOption.SetSimpleNameTemplate)
            .AddTo(_d);
        DetailedTemplate = new ReactiveCommand()
            .WithSubscribe(model.SaveFolderOption.SetDetailedNameTemplate)
            .AddTo(_d);
        FixFolderPath = Model.SaveFolderOption.OverWriting
            .ToReactiveCommand(initialValue: true)
            .WithSubscribe(OnFixFolderPath)
            .AddTo(_d);
        SelectFolder = new ReactiveCommand()
            .WithSubscribe(OnSelectFolder)
            .AddTo(_d);
        OpenFolder = new ReactiveCommand()
            .WithSubscribe(Model.SaveFolderOption.ShowExplorer)
            .AddTo(_d);
        CalcSample = new ReactiveCommand()
            .WithSubscribe(Model.SaveFolderOption.CalcFileName)
            .AddTo(_d);

        // Add is enabled when the new item is not empty and not yet in the list; Remove is enabled
        // when the new item is in the list. With list ["A"], typing "A" enables only Remove and
        // typing "B" enables only Add. An empty entry enables neither, because Add never stores an
        // empty string.
        var tmpSplitterTextListHasItem = splitterTexts.CombineLatest(SplitterTextListNewItem, (list, s) => s.IsNotNullOrEmpty() && !list.Contains(s)).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var tmpSplitterTextListHasNotItem = splitterTexts.CombineLatest(SplitterTextListNewItem, (list, s) => list.Contains(s)).ToReadOnlyReactivePropertySlim().AddTo(_d);

        AddTextListItem = tmpSplitterTextListHasItem
            .ToReactiveCommand()
            .WithSubscribe(AddSplitterTextListItem)
            .AddTo(_d);
        RemoveTextListItem = tmpSplitterTextListHasNotItem
            .ToReactiveCommand()
            .WithSubscribe(RemoveSplitterTextListItem)
            .AddTo(_d);
        ClearTextListItem = new ReactiveCommand()
            .WithSubscribe(() => SplitterTextList.ClearOnScheduler())
            .AddTo(_d);

        // CanAddSlitter is also re-run on each Reset pulse. After an add the candidate itself has
        // not changed, but the model's splitters have, so the check must run again.
        var tmpIsValidTextSplitter = TextSplitter.CombineLatest(Reset, (x,_) => Model.SplitterOption.CanAddSlitter(x)).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var tmpIsValidTextListSplitter = TextListSplitter.CombineLatest(Reset, (x,_) => Model.SplitterOption.CanAddSlitter(x)).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var tmpIsValidRegexSplitter = RegexSplitter.CombineLatest(Reset, (x,_) => Model.SplitterOption.CanAddSlitter(x)).ToReadOnlyReactivePropertySlim().AddTo(_d);
        AddTextSplitter = tmpIsValidTextSplitter.ToReactiveCommand().WithSubscribe(OnAddTextSplitter).AddTo(_d);
        AddTextListSplitter = tmpIsValidTextListSplitter.ToReactiveCommand().WithSubscribe(OnAddTextListSplitter).AddTo(_d);
        AddRegexSplitter = tmpIsValidRegexSplitter.ToReactiveCommand().WithSubscribe(OnAddRegexSplitter).AddTo(_d);
        SaveSplitters = new ReactiveCommand()
            .WithSubscribe(() => model.SplitterOption.Save())
            .AddTo(_d);

        // Record follows CanSave, Cancel follows CanCancel, and Close is enabled only while the
        // model is not busy.
        Record = Model.CanSave
            .ToReactiveCommand(initialValue: true)
            .WithSubscribe(Save)
            .AddTo(_d);
        Cancel = Model.CanCancel
            .ToReactiveCommand(initialValue: true)
            .WithSubscribe(Model.Cancel)
            .AddTo(_d);
        Close = Model.BusyNotifier
            .Select(x => !x)
            .ToReactiveCommand(initialValue: true)
            .WithSubscribe(OnClose)
            .AddTo(_d);


        // Copies each newly selected splitter into the editor fields; see OnNext.
        SelectedSplitter.Subscribe(OnNext).AddTo(_d);
    }

    public event Action<IDialogResult>? RequestClose;

    /// <summary>
    /// Runs for the Record command. The overwrite question is asked only when ConfirmOnOverWrite is
    /// on and the model lists target files. A closed dialog (null) or a "no" answer stops before
    /// recording starts.
    /// </summary>
    private async void Save()
    {
        if (ConfirmOnOverWrite.Value)
        {
            if (Model.IsOverWriting(out string[]? to))
            {
                var result = ConfirmDialog.ShowDialog("録音ファイル上書き確認", "以下のファイルが上書きされます。\r\n録音を継続するか選択してください。",
                    to.JoinString("\r\n"));
                if (result.HasValue == false || result.Value == false)
                {
                    return;
                }
            }
        }

        // A canceled or incomplete save returns without a toast and without closing.
        var saveResult = await Model.Save();
        if (saveResult.Canceled)
        {
            return;
        }

        if (saveResult.Completed == false)
        {
            return;
        }

        // The toast shows the saved path and also carries it as an argument, together with the
        // finished message key, for whatever handles the notification.
        if (saveResult.Recorded && NotifyOnFinished.Value)
        {
            new ToastContentBuilder()
                .AddText("録音が完了しました。")
                .AddText(saveResult.Saved)
                .AddArgument(RecordingNotification.MessageKey, RecordingNotification.RecordingFinished)
                .AddArgument(RecordingNotification.PathKey, saveResult.Saved)
                .Show();
        }

        // Reached for any completed, non-canceled save, whether or not Recorded is set. The OK
        // result tells the caller the dialog ended normally, unlike OnClose.
        if (CloseOnFinished.Value)
        {
            OnRequestClose(new DialogResult(ButtonResult.OK));
        }
    }

    /// <summary>
    /// Clears the previous result first, then splits the test text with the selected splitters. Any
    /// exception becomes three result lines (two fixed messages and ex.Message) instead of leaving
    /// the command.
    /// </summary>
    private void TestSplitter()
    {
        SplitterTestResult.ClearOnScheduler();
        try
        {
            var splitters = Model.SplitterOption.SelectedSplitters.Value;
            if (splitters != null && splitters.Count > 0)
            {
                var text = SplitterTestText.Value;
                if (text is not null && text.IsNotNullOrEmpty())
                {
                    var result = RecordingSplitter.SplitText(text, splitters);
                    // Null segment values are dropped by OfType<string>, so only text pieces
                    // appear in the result list.
                    SplitterTestResult.AddRangeOnScheduler(result.Select(x => x.Value).OfType<string>());
                }
            }
        }
        catch (Exception ex)
        {
            SplitterTestResult.AddOnScheduler("エラー。");
            SplitterTestResult.AddOnScheduler("テキストの分割に失敗しました。");
            SplitterTestResult.AddOnScheduler(ex.Message);
        }
    }

    /// <summary>
    /// Checks again what the Add command's enable condition checks, so a direct Execute cannot add
    /// an empty or duplicate entry.
    /// </summary>
    private void AddSplitterTextListItem()
    {
        var newItem = SplitterTextListNewItem.Value;
        if (newItem is not null && newItem.IsNotNullOrEmpty() && !SplitterTextList.Contains(newItem))
        {
            SplitterTextList.AddOnScheduler(newItem);
        }
    }

    /// <summary>
    /// Removes only an entry that exactly matches the text typed in the new-item box.
    /// </summary>
    private void RemoveSplitterTextListItem()
    {
        var newItem = SplitterTextListNewItem.Value;
        if (newItem is not null && newItem.IsNotNullOrEmpty() && SplitterTextList.Contains(newItem))
        {
            SplitterTextList.RemoveOnScheduler(newItem);
        }
    }

    /// <summary>
    /// Returns null while the name or the text is empty; that null is what CanAddSlitter receives.
    /// The other two converters follow the same pattern.
    /// </summary>
    private TextSplitter? ToTextSplitter(string name, string value, bool start, bool end, bool merge)
    {
        if (name.IsNullOrEmpty())
        {
            return null;
        }

        if (value.IsNullOrEmpty())
        {
            return null;
        }

        return new TextSplitter(name, value, start, end, merge, true);
    }

    /// <summary>
    /// An empty list gives null in the same way as an empty name.
    /// </summary>
    private TextListSplitter? ToTextListSplitter(string name, IReadOnlyList<string> list, bool start, bool end, bool merge)
    {
        if (name.IsNullOrEmpty())
        {
            return null;
        }

        if (list.IsEmpty())
        {
            return null;
        }

        return new TextListSplitter(name, list, start, end, merge, true);
    }

    private RegexSplitter? ToRegexSplitter(string name, string regex, bool start, bool end, bool merge)
    {
        if (name.IsNullOrEmpty())
        {
            return null;
        }

        if (regex.IsNullOrEmpty())
        {
            return null;
        }

        return new RegexSplitter(name, regex, start, end, merge, true);
    }

    /// <summary>
    /// Adds the current candidate, then pulses Reset so all three Add commands recheck
    /// CanAddSlitter against the updated splitters.
    /// </summary>
    private void OnAddTextSplitter()
    {
        if (TextSplitter.Value is not null)
        {
            Model.SplitterOption.AddSplitter(TextSplitter.Value);
            Reset.Value = Unit.Default;
        }
    }

    private void OnAddTextListSplitter()
    {
        if (TextListSplitter.Value is not null)
        {
            Model.SplitterOption.AddSplitter(TextListSplitter.Value);
            Reset.Value = Unit.Default;
        }
    }

    private void OnAddRegexSplitter()
    {
        if (RegexSplitter.Value is not null)
        {
            Model.SplitterOption.AddSplitter(RegexSplitter.Value);
            Reset.Value = Unit.Default;
        }
    }

    /// <summary>
    /// Replaces the current file path with the one EnsureNotExists returns for it.
    /// GetWritePathOrThrow supplies the final path, and its name says it throws when none is
    /// available. Does nothing when the path is null or empty.
    /// </summary>
    private void OnFixFilePath()
    {
        var path = Model.SaveFileOption.SaveFile.Value;
        if (path?.Length > 0)
        {
            var result = path.AsFilePath().EnsureNotExists();
            Model.SaveFileOption.SelectFile(result.GetWritePathOrThrow());
        }
    }

    /// <summary>
    /// The filter comes from the selected codec. For example, Name "WAV" and Extension ".wav" give
    /// "WAV(*.wav)|*.wav", and ".wav" is also the default extension. A null result means the user
    /// canceled, and the saved file stays unchanged.
    /// </summary>
    private void OnSelectFile()
    {
        var codec = Model.FormatOption.SelectedCodec.Value;

        var result = WpfFileDialog.ShowSaveFileDialog(dialog =>
        {
            dialog.Title = "録音ファイル";
            dialog.Filter = $"{codec.Name}(*{codec.Extension})|*{codec.Extension}";
            dialog.AddExtension = true;
            dialog.DefaultExt = codec.Extension;
            dialog.InitialDirectory = Model.SaveFileOption.SaveFolder.Value;
            dialog.FileName = Model.SaveFileOption.SaveFile.Value;
        });
        if (result == null)
        {
            return;
        }

        Model.SaveFileOption.SelectFile(result);
    }

    /// <summary>
    /// Folder version of OnFixFilePath: a non-empty folder path is passed through EnsureNotExists,
    /// and the result is stored as the selected folder.
    /// </summary>
    private void OnFixFolderPath()
    {
        var path = Model.SaveFolderOption.SaveFolder.Value;
        if (path?.Length > 0)
        {
            var @new = path.AsDirectoryPath().EnsureNotExists();
            Model.SaveFolderOption.SelectFolder(@new);
        }
    }

    /// <summary>
    /// The picker opens at SaveFileOption's folder, and the choice is stored in SaveFolderOption.
    /// Canceling (null) leaves the folder unchanged.
    /// </summary>
    private void OnSelectFolder()
    {
        var result = WpfFileDialog.ShowSelectFolderDialog(dialog =>
        {
            dialog.Description = "録音フォルダー";
            dialog.ShowNewFolderButton = true;
            dialog.SelectedPath = Model.SaveFileOption.SaveFolder.Value;
        });
        if (result == null)
        {
            return;
        }

        Model.SaveFolderOption.SelectFolder(result);
    }

    /// <summary>
    /// Closing by command reports Cancel, which a caller can tell apart from the OK that Save sends
    /// after a finished recording.
    /// </summary>
    private void OnClose()
    {
        OnRequestClose(new DialogResult(ButtonResult.Cancel));
    }

    private void OnRequestClose(IDialogResult obj)
    {
        RequestClose?.Invoke(obj);
    }

    /// <summary>
    /// Copies the selected splitter's name, value and flags into the editors. Editing a candidate
    /// does not change the stored splitter until it is added. The tab switches to match the
    /// splitter's kind unless it is 3. A null selection or any other kind changes nothing.
    /// </summary>
    private void OnNext(RecordingSplitterViewModel? obj)
    {
        var selectedSplitter = obj?.RecordingSplitter;
        if (selectedSplitter is TextSplitter textSplitter)
        {
            SplitterName.Value = textSplitter.Name;
            SplitterText.Value = textSplitter.Value;
            CutAtStart.Value = textSplitter.CutAtStart;
            CutAtEnd.Value = textSplitter.CutAtEnd;
            Merge.Value = textSplitter.Merge;
            if (SplitterEditTab.Value != 3)
            {
                SplitterEditTab.Value = 0;
            }
        }
        else if (selectedSplitter is TextListSplitter textListSplitter)
        {
            SplitterName.Value = textListSplitter.Name;
            // The list is filled only when it is empty. Entries already being edited are kept, and
            // the selected splitter's items are not merged into them.
            if (SplitterTextList.IsEmpty())
            {
                SplitterTextList.AddRangeOnScheduler(textListSplitter.Value);
            }
            CutAtStart.Value = textListSplitter.CutAtStart;
            CutAtEnd.Value = textListSplitter.CutAtEnd;
            Merge.Value = textListSplitter.Merge;
            if (SplitterEditTab.Value != 3)
            {
                SplitterEditTab.Value = 1;
            }
        }
        else if (selectedSplitter is RegexSplitter regexSplitter)
        {
            SplitterName.Value = regexSplitter.Name;
            SplitterRegex.Value = regexSplitter.Value;
            CutAtStart.Value = regexSplitter.CutAtStart;
            CutAtEnd.Value = regexSplitter.CutAtEnd;
            Merge.Value = regexSplitter.Merge;
            if (SplitterEditTab.Value != 3)
            {
                SplitterEditTab.Value = 2;
            }
        }
    }
}
