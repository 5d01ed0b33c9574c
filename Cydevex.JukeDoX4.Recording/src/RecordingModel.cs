/*
 * Runs a speech recording job: it builds the format, chapter, table, splitter and save options,
 * reactively derives whether saving or cancelling is possible, reports files a save would
 * overwrite, and then synthesizes and encodes text. Save marks the model busy, creates a
 * cancellation source and moves the work to the thread pool. There it runs SaveFile, which writes
 * every unit into one encoder, or SaveFolder, which writes one file per unit. Both paths feed each
 * unit's items through the reading builder and pass each resulting audio chunk to Encode. Progress
 * goes to the Log collection through Trace, and registered resources are released together through
 * _d.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Interaction;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX4.Recording.Options;
using Cydevex.JukeDoX4.Recording.Options.Chapter;
using Cydevex.JukeDoX4.Recording.Options.File;
using Cydevex.JukeDoX4.Recording.Options.Folder;
using Cydevex.JukeDoX4.Recording.Options.Splitting;
using Cydevex.JukeDoX4.Recording.Options.Table;
using Cydevex.JukeDoX4.Recording.Setting;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.JukeDoX4.Recording;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class RecordingModel : IDisposable
{
    /// <summary>
    /// Save holds a ProcessStart scope on this notifier for the whole run, and CanSave and
    /// CanCancel both read it.
    /// </summary>
    public BusyNotifier BusyNotifier { get; } = new();

    private readonly RecordingSettingOwner _settingBindingProxy;

    private readonly ReadingBuilder _readingBuilder;

    /// <summary>
    /// Construction order matters: the chapter, table and splitter options must exist before
    /// SaveItem, and SaveItem and FormatOption must exist before the two save options that take
    /// them.
    /// </summary>
    public RecordingModel(IRecordingSource recordingSource, ILockProcessService lockProcessService, RecordingSettingOwner settingBindingProxy, EncodeProfiles encodeProfiles, ReadingBuilder readingBuilder, IShell shell)
    {
        // The handle returned by Start is added to _d, so it stays alive until the model is
        // disposed.
        lockProcessService.Start().AddTo(this._d);
        this._settingBindingProxy = settingBindingProxy;
        this._readingBuilder = readingBuilder;

        this.Log = new();

        // 録音のフォーマット、エンコード設定
        this.FormatOption = new RecordingFormatOption(settingBindingProxy, encodeProfiles).AddTo(this._d);

        // チャプター
        this.ChapterOption = new RecordingChapterOption().AddTo(this._d);

        // テーブル
        this.TableOption = new RecordingTableOption().AddTo(this._d);

        // 分割
        this.SplitterOption = new RecordingSplitterOption(settingBindingProxy).AddTo(this._d);

        // 録音する単位
        this.SaveItem = new RecordingSaveItem(recordingSource, this.ChapterOption, this.TableOption, this.SplitterOption);

        // ファイル録音
        this.SaveFileOption = new RecordingSaveFileOption(this.SaveItem, this.FormatOption, settingBindingProxy, shell).AddTo(this._d);

        // フォルダー録音
        this.SaveFolderOption = new RecordingSaveFolderOption(this.SaveItem, this.ChapterOption, this.TableOption, this.SplitterOption, this.FormatOption, settingBindingProxy, shell).AddTo(this._d);

        // This is non-null only while Save is running, and CanCancel depends on that.
        this.CancellationTokenSource = new ReactivePropertySlim<CancellationTokenSource?>(mode: ReactivePropertyMode.Default).AddTo(this._d);

        // CombineLatest emits only after each of the five sources has produced a value. After
        // that, ResultSelector is re-evaluated whenever any one of them changes.
        var saveCanExecute = this.SaveItem.RecordingItems.CombineLatest(
                this.SaveFileOption.SaveFile,
                this.SaveFolderOption.IsFolderSaveMode,
                this.SaveFolderOption.SaveFolder,
                this.SaveFolderOption.SaveFolderNameTemplate,
                this.ResultSelector)
            .ToReadOnlyReactivePropertySlim(mode: ReactivePropertyMode.Default)
            .AddTo(this._d);

        // Busy turns CanSave off whatever the inputs are. For example, valid inputs combined with
        // busy=true give false.
        this.CanSave = this.BusyNotifier.Select(x => !x)
            .CombineLatest(saveCanExecute, (b1, b2) => (b1 && b2))
            .ToReadOnlyReactivePropertySlim(mode: ReactivePropertyMode.Default)
            .AddTo(this._d);

        // Cancel is offered only inside a running Save, when the busy flag and a live token source
        // are both present.
        this.CanCancel = this.BusyNotifier.CombineLatest(this.CancellationTokenSource, (b, source) => (b && (source is not null)))
            .ToReadOnlyReactivePropertySlim(mode: ReactivePropertyMode.Default)
            .AddTo(this._d);
    }

    public RecordingFormatOption FormatOption { get; }
    public RecordingChapterOption ChapterOption { get; }
    public RecordingTableOption TableOption { get; }
    public RecordingSplitterOption SplitterOption { get; }
    public RecordingSaveItem SaveItem { get; }
    public RecordingSaveFileOption SaveFileOption { get; }
    public RecordingSaveFolderOption SaveFolderOption { get; }

    public IReadOnlyReactiveProperty<bool> CanSave { get; }
    public IReadOnlyReactiveProperty<bool> CanCancel { get; }

    private ReactivePropertySlim<CancellationTokenSource?> CancellationTokenSource { get; }

    /// <summary>
    /// This collection holds the user-visible progress lines. Entries are added through
    /// AddOnScheduler because the save work runs off the caller's thread.
    /// </summary>
    public ReactiveCollection<string> Log { get; }

    /// <summary>
    /// Each save mode checks only its own fields. For example, folder mode with a folder set but an
    /// empty name template gives false, and file mode ignores the folder values entirely.
    /// </summary>
    private bool ResultSelector(IReadOnlyList<RecordingUnit> items, string file, bool saveFolderMode, string saveFolder, string saveFolderTemplate)
    {
        if (items.IsNullOrEmpty())
        {
            return false;
        }
        if (saveFolderMode && saveFolder.IsNullOrEmpty())
        {
            return false;
        }
        if (saveFolderMode && saveFolderTemplate.IsNullOrEmpty())
        {
            return false;
        }
        if (!saveFolderMode && file.IsNullOrEmpty())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The out array is assigned in both branches, so when the result is false it is empty rather
    /// than null.
    /// </summary>
    public bool IsOverWriting([NotNullWhen(true)] out string[]? overWriting)
    {
        if (this.SaveFolderOption.IsFolderSaveMode.Value)
        {
            var overwriting2 = this.CollectOverwritingForFolder().ToArray();
            overWriting = overwriting2;
            return overwriting2.Length > 0;
        }
        else
        {
            var overwriting2 = this.CollectOverwritingForFile().ToArray();
            overWriting = overwriting2;
            return overwriting2.Length > 0;
        }
    }

    /// <summary>
    /// This yields at most one path: the single target file, if it already exists on disk.
    /// </summary>
    private IEnumerable<string> CollectOverwritingForFile()
    {
        var filePath = this.SaveFileOption.SaveFile.Value;
        if (File.Exists(filePath))
        {
            yield return filePath;
        }
    }

    /// <summary>
    /// It predicts names with the same GetFileName arguments that SaveFolder uses, so the reported
    /// paths match the files that would be written. It returns nothing when every unit's Full text
    /// is blank, which is the case where SaveFolder writes nothing.
    /// </summary>
    private IEnumerable<string> CollectOverwritingForFolder()
    {
        var recordingItems = this.SaveItem.RecordingItems.Value;
        if (recordingItems is not null)
        {
            if (recordingItems.All(x => x.Full.IsNullOrWhiteSpace()))
            {
                yield break;
            }

            var folder = this.SaveFolderOption.SaveFolder.Value;
            foreach (var unit in recordingItems)
            {
                var saveName = unit.GetFileName(this.SaveFolderOption.SaveFolderNameTemplate.Value, this.SaveFolderOption.FileTemplateVariables, this.FormatOption.SelectedCodec.Value);
                var filePath = Path.Combine(folder, saveName);
                if (File.Exists(filePath))
                {
                    yield return filePath;
                }
            }
        }
    }

    /// <summary>
    /// When CanSave is false, this returns immediately without touching the log or the busy state.
    /// Cancellation returns a result whose second flag is true. Any other exception is logged and
    /// returns all flags false.
    /// </summary>
    public async Task<RecordingResult> Save()
    {
        if (!this.CanSave.Value)
        {
            return new RecordingResult(false, false, false, null);
        }

        // 録音処理
        try
        {
            // The log is cleared first, so it shows only the current run.
            this.Log.ClearOnScheduler();

            // Because the awaited work returns inside this using block, the busy scope ends only
            // after SaveFile or SaveFolder has finished or thrown.
            using (var processDisposable = this.BusyNotifier.ProcessStart())
            {
                // A fresh source is created for each run. The worker lambda reads its Value when
                // it starts, and the finally block is what resets it to null.
                this.CancellationTokenSource.Value = new();

                if (this.SaveFolderOption.IsFolderSaveMode.Value)
                {
                    this.Log.AddOnScheduler("録音開始: フォルダー録音");
                    return await Task.Run(() => this.SaveFolder(this.CancellationTokenSource.Value.Token)).ConfigureAwait(false);
                }
                else
                {
                    this.Log.AddOnScheduler("録音開始: ファイル録音");
                    return await Task.Run(() => this.SaveFile(this.CancellationTokenSource.Value.Token)).ConfigureAwait(false);
                }
            }
        }
        catch (TaskCanceledException e)
        {
            // TaskCanceledException derives from OperationCanceledException. Both catches produce
            // the same log line and result.
            this.Log.AddOnScheduler("キャンセル");
            this._logger.OnDebug()?.ZLogDebug(e, $"{e.Message}");
            return new RecordingResult(false, true, false, null);
        }
        catch (OperationCanceledException e)
        {
            this.Log.AddOnScheduler("キャンセル");
            this._logger.OnDebug()?.ZLogDebug(e, $"{e.Message}");
            return new RecordingResult(false, true, false, null);
        }
        catch (Exception e)
        {
            // Unexpected failures are written to the user log with their message and are also
            // logged at error level.
            this.Log.AddOnScheduler("録音エラー: " + e.Message);
            this._logger.OnError()?.ZLogError(e, $"{e.Message}");
            return new RecordingResult(false, false, false, null);
        }
        finally
        {
            // Clearing the source disables CanCancel and makes Cancel a no-op until the next Save.
            this.CancellationTokenSource.Value = null;
        }
    }

    /// <summary>
    /// Calling this when no save is running, or when cancellation was already requested, does
    /// nothing.
    /// </summary>
    public void Cancel()
    {
        var value = this.CancellationTokenSource.Value;
        if (value is not null)
        {
            if (!value.IsCancellationRequested)
            {
                value.Cancel();
            }
        }
    }

    /// <summary>
    /// Every unit is written into a single encoder, so the output file contains all units in order.
    /// A null or entirely blank item list returns early, and no file is created.
    /// </summary>
    private async Task<RecordingResult> SaveFile(CancellationToken cancellationToken)
    {
        var recordingItems = this.SaveItem.RecordingItems.Value;
        if (recordingItems is null)
        {
            return new RecordingResult(true, false, false, null);
        }
        else if (recordingItems.All(x => x.Full.IsNullOrWhiteSpace()))
        {
            this.Trace("終了: 録音する内容がありません。");
            return new RecordingResult(true, false, false, null);
        }

        var filePath = this.SaveFileOption.SaveFile.Value;
        this.Trace("保存ファイル決定: " + filePath);

        // The temporary folder is only resolved and logged here; it is not passed to the encoder.
        var tempPath = this._settingBindingProxy.TempDirectory.Path.AsDirectoryPath();
        this.Trace("一時フォルダー決定: " + tempPath);

        var profile = this.FormatOption.SelectedEncodeProfile.Value;
        this.Trace($"エンコーダー決定: {profile}");

        this.Trace("録音開始");
        // Disposing the encoder is what finishes the file, which is why the write-start message
        // comes before the block ends and the write-end message comes after it.
        await using (var streamEncoder = await profile.GetAsyncStreamEncoder(filePath, cancellationToken))
        {
            foreach (var unit in recordingItems)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Each unit gets a fresh state, and that state carries across the unit's items
                // until an item asks for it to be cleared.
                var state = new TokenHandlerState();
                await unit.InitializeState(state, this._readingBuilder, cancellationToken).ConfigureAwait(false);

                foreach (var item in unit.Items)
                {
                    // After clearing, RestoreState reapplies the unit's baseline, so later items
                    // do not start from an empty state.
                    if (item.ClearState)
                    {
                        state.Clear();
                        await unit.RestoreState(state, this._readingBuilder, cancellationToken).ConfigureAwait(false);
                    }
                    if (!item.Text.IsNullOrWhiteSpace())
                    {
                        var tokens = this._readingBuilder.Run(item.Text, state, cancellationToken).ConfigureAwait(false);
                        await foreach (var data in tokens)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            await this.Encode(streamEncoder, data, cancellationToken);
                        }
                    }
                }
            }

            // A cancellation thrown here still disposes the encoder through await using, and the
            // settings below are not saved.
            cancellationToken.ThrowIfCancellationRequested();
            this.Trace("ファイル書き込み開始: " + filePath);
        }
        this.Trace("ファイル書き込み終了: " + filePath);
        this.Trace("録音終了");

        this.Trace("完了");
        // Settings are persisted only after every unit has been encoded without cancellation or
        // error.
        this.FormatOption.UpdateSetting();
        this.SaveFileOption.Save();
        this._settingBindingProxy.Save();
        if (this.SaveFileOption.OpenExplorerOnFinite.Value)
        {
            this.SaveFileOption.ShowExplorer();
        }

        // The saved file path is returned as the result's last value.
        return new RecordingResult(true, false, true, this.SaveFileOption.SaveFile.Value);
    }

    /// <summary>
    /// Each unit gets its own encoder and output file inside the chosen folder. Units are processed
    /// one after another, and a cancellation stops the loop before any later file is opened.
    /// </summary>
    private async Task<RecordingResult> SaveFolder(CancellationToken cancellationToken)
    {
        var recordingItems = this.SaveItem.RecordingItems.Value;
        if (recordingItems is null)
        {
            return new RecordingResult(true, false, false, null);
        }
        else if (recordingItems.All(x => x.Full.IsNullOrWhiteSpace()))
        {
            this.Trace("終了: 録音する内容がありません。");
            return new RecordingResult(true, false, false, null);
        }

        var folder = this.SaveFolderOption.SaveFolder.Value;
        this.Trace("保存フォルダー決定: " + folder);

        var tempPath = this._settingBindingProxy.TempDirectory.Path.AsDirectoryPath();
        this.Trace("一時フォルダー決定: " + tempPath);

        var profile = this.FormatOption.SelectedEncodeProfile.Value;
        this.Trace($"エンコーダー決定: {profile}");

        foreach (var unit in recordingItems)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var state = new TokenHandlerState();
            await unit.InitializeState(state, this._readingBuilder, cancellationToken).ConfigureAwait(false);

            // The same template, variables and codec are used here as in
            // CollectOverwritingForFolder, so the overwrite warning matches the files actually
            // produced.
            var saveName = unit.GetFileName(this.SaveFolderOption.SaveFolderNameTemplate.Value, this.SaveFolderOption.FileTemplateVariables, this.FormatOption.SelectedCodec.Value);
            var filePath = Path.Combine(folder, saveName);
            this.Trace("保存ファイル決定: " + filePath);

            this.Trace("録音開始");

            await using (var streamEncoder = await profile.GetAsyncStreamEncoder(filePath, cancellationToken))
            {
                foreach (var item in unit.Items)
                {
                    if (item.ClearState)
                    {
                        state.Clear();
                        await unit.RestoreState(state, this._readingBuilder, cancellationToken);
                    }
                    // Blank items are skipped, but an item with ClearState still resets the state
                    // first.
                    if (item.Text.IsNullOrWhiteSpace())
                    {
                        continue;
                    }
                    var tokens = this._readingBuilder.Run(item.Text, state, cancellationToken).ConfigureAwait(false);
                    await foreach (var data in tokens)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        await this.Encode(streamEncoder, data, cancellationToken);
                    }
                }

                cancellationToken.ThrowIfCancellationRequested();
                this.Trace("ファイル書き込み開始: " + filePath);
            }
            this.Trace("ファイル書き込み終了: " + filePath);

            this.Trace("録音終了");
        }

        this.Trace("完了");
        this.FormatOption.UpdateSetting();
        // In folder mode, the folder option's settings are updated; file mode calls
        // SaveFileOption.Save instead.
        this.SaveFolderOption.UpdateSetting();
        this._settingBindingProxy.Save();
        if (this.SaveFolderOption.OpenExplorerOnFinite.Value)
        {
            this.SaveFolderOption.ShowExplorer();
        }

        // The folder path, rather than an individual file, is returned as the result's last value.
        return new RecordingResult(true, false, true, this.SaveFolderOption.SaveFolder.Value);
    }

    /// <summary>
    /// Synthesis happens when GetWaveStream is awaited, and the whole wave stream is then handed to
    /// the encoder. The log messages show only the first 15 characters of the chunk's token text.
    /// </summary>
    private async Task Encode(IAsyncStreamEncoder syncStreamEncoder, IAudioData audioData, CancellationToken cancellationToken)
    {
        this.Trace("音声合成開始: " + audioData.Tokens.Select(x => x.StringSegment.Value()).JoinString().Clip(15));
        await using (var waveStream = await audioData.GetWaveStream(cancellationToken))
        {
            this.Trace("音声合成終了: " + audioData.Tokens.Select(x => x.StringSegment.Value()).JoinString().Clip(15));
            this.Trace($"エンコード開始: {waveStream.Length}バイト ノイズ対策: {audioData.Tokens.Select(x => x.StringSegment.Value()).JoinString().Clip(15)}");
            await syncStreamEncoder.WriteAsync(waveStream, cancellationToken);
            this.Trace($"エンコード終了: {waveStream.Length}バイト {audioData.Tokens.Select(x => x.StringSegment.Value()).JoinString().Clip(15)}");
        }
    }

    /// <summary>
    /// Each message goes both to the user-visible Log and to the trace-level logger.
    /// </summary>
    private void Trace(string message)
    {
        this.Log.AddOnScheduler(message);
        this._logger.OnTrace()?.ZLogTrace($"{message}");
    }

    #region IDisposable

    /// <summary>
    /// This flag makes repeated Dispose calls harmless.
    /// </summary>
    [IgnoreDataMember]
    private bool disposedValue = false;

    public void Dispose()
    {
        this.Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the disposing path releases _d. The finalizer path just sets the flag, because managed
    /// objects may already have been finalized by then.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!this.disposedValue)
        {
            if (disposing)
            {
                this._d.Dispose();
            }

            this.disposedValue = true;
        }
    }

    /// <summary>
    /// This runs only if Dispose was never called, since Dispose suppresses finalization.
    /// </summary>
    ~RecordingModel()
    {
        this.Dispose(disposing: false);
    }
    #endregion
}
