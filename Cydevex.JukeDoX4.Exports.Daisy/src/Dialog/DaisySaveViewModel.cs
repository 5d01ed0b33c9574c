/*
 * Prism dialog view model that collects the DAISY2 export settings and target folder, checks them
 * reactively, runs a Daisy2Generator in the background and reports the outcome. The constructor
 * wires every property and command. Some properties are two-way bound to the export settings
 * owner, and the availability flags are derived from them. Continue starts ExportAsync without
 * awaiting it. ExportAsync marks the model busy, publishes the generator's lock in Lock so that
 * Cancel can reach its token, streams generator errors into Error, and clears Lock when done.
 * Closing is refused while busy, and closing disposes everything held in _d.
 */
using Microsoft.Win32;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.Extensions.Windows;
using Cydevex.JukeDoX4.Exports.Daisy.Generator;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices.Playback;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Exports.Daisy.Dialog
{
    [Cydevex.SourceGenerators.Disposable.Disposable("_d")]
    public sealed class DaisySaveViewModel : IDialogAware, IDisposable
    {
        private readonly ILockProcessService _lockProcessService;
        private readonly ReadingBuilder _readingBuilder;
        private readonly DaisyExportSettingOwner _settingManager;

        public string Title { get; set; } = "DAISY2保存ダイアログ";

        /// <summary>
        /// Owns every reactive property, derived property, command and subscription created in the
        /// constructor, so one Dispose call releases them all.
        /// </summary>
        [IgnoreDataMember]private readonly CompositeDisposable _d = new CompositeDisposable();

        public DaisySaveViewModel(ILockProcessService lockProcessService, ReadingBuilder readingBuilder,
            DaisyExportSettingOwner settingManager, FileListItem fileListItem, Documents.DataModel.IDocumentData documentData)
        {
            _lockProcessService = lockProcessService;
            _readingBuilder = readingBuilder;
            _settingManager = settingManager;

            // バインディングの設定

            IsRunning = new BusyNotifier();
            // The initial title is the source document's file name without its extension; it also
            // names the default output subfolder.
            DocumentTitle = new ReactivePropertySlim<string>(documentData.DocumentOrigin.FileNameWithoutExtension).AddTo(_d);

            DirectoryPath basePath = _settingManager.SaveFolderBase;
            // For example, a base of C:\Out and a title of Book give C:\Out\Book before
            // EnsureNotExists and normalization produce the initial SaveFolder.
            basePath = basePath.GetSubDirectory(DocumentTitle.Value);
            SaveFolder = new ReactivePropertySlim<string>(PathHelper.NormalizePath((string)basePath.EnsureNotExists())).AddTo(_d);


            // Synchronized two-way with the settings owner, so editing the creator here also
            // changes the stored DefaultCreator; the two flags below work the same way.
            Creator = _settingManager.ToReactivePropertySlimAsSynchronized(x => x.DefaultCreator).AddTo(_d);
            // A new hyphenated GUID ("D" format) is made for each dialog instance and can be
            // replaced through GenerateIdentifier.
            Identifier = new ReactivePropertySlim<string>(Guid.NewGuid().ToString("D")).AddTo(_d);
            Generator = new ReactivePropertySlim<string>("JukeDoX4").AddTo(_d);

            // Falls back to Japanese when the file list item has no language set.
            Language = new ReactivePropertySlim<Cydevex.Extensions.Languages.LanguageTag>(fileListItem.Language.Value ??
                                                                                Cydevex.Extensions.Languages.KnownLanguageTags.Japanese).AddTo(
                _d);
            Error = new ReactivePropertySlim<string>("").AddTo(_d);

            OpenFolderOnFinish = _settingManager.ToReactivePropertySlimAsSynchronized(x => x.DefaultOpenExplorerOnFinish).AddTo(_d);
            CloseDialogOnFinish = _settingManager.ToReactivePropertySlimAsSynchronized(x => x.DefaultCloseDialogOnFinish).AddTo(_d);

            LastResult = new ReactivePropertySlim<Daisy2ExportResult>(new Daisy2ExportResult(false, false, false, null)).AddTo(_d);

            // Holds the running generator's lock process, and is non-null only while ExportAsync
            // is between creating the generator and its finally block.
            Lock = new ReactivePropertySlim<ILockProcess?>().AddTo(_d);

            // Re-evaluated only when the path string changes, not when the folder is created or
            // deleted on disk afterwards.
            ShowReselect = SaveFolder.Select(x => x.AsDirectoryPath().Exists()).ToReadOnlyReactivePropertySlim(false)
                .AddTo(_d);

            // Export is enabled only when no locked process is running and the folder, title,
            // creator and identifier are all non-empty. The result starts as false until every
            // source has produced a value.
            CanExport = new IObservable<bool>[]
            {
                _lockProcessService.IsRunning.Select(x =>!x),
                SaveFolder.Select(x => x.IsNotNullOrEmpty()),
                DocumentTitle.Select(x => x.IsNotNullOrEmpty()),
                Creator.Select(x=>x.IsNotNullOrEmpty()),
                Identifier.Select(x => x.IsNotNullOrEmpty())
            }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim(false).AddTo(_d);

            CanCancel = Lock.Select(x => x != null).ToReadOnlyReactivePropertySlim(false).AddTo(_d);

            ShowFolderDialog = new ReactiveCommand().WithSubscribe(() =>
            {
                // The callback configures the folder picker. The pattern match assigns SaveFolder
                // only when the picker returns a folder, so cancelling the picker leaves the path
                // unchanged.
                if (WpfFileDialog.ShowSelectFolderDialog((dlg) =>
                    {
                        dlg.Description = "DAISY2のファイルを保存するフォルダーを選択します。";
                        dlg.ShowNewFolderButton = true;
                    }) is { } folder)
                {
                    SaveFolder.Value = folder;
                }
            }).AddTo(_d);

            // Enabled only while the chosen folder already exists, and passes the current path
            // through EnsureNotExists again.
            ReselectSaveFolder = ShowReselect.ToReactiveCommand(true).WithSubscribe(() =>
            {
                SaveFolder.Value =
                    (string)SaveFolder.Value.AsDirectoryPath().EnsureNotExists();
            })
                .AddTo(_d);

            GenerateIdentifier = new ReactiveCommand().WithSubscribe(() =>
            {
                Identifier.Value = Guid.NewGuid().ToString("D");
            }).AddTo(_d);
            Continue = CanExport.ToReactiveCommand(true).WithSubscribe(() =>
                {
                    // Rechecks CanExport because the command's enabled state can lag behind the
                    // properties. The export task is deliberately not awaited, so the command
                    // returns at once.
                    if (CanExport.Value)
                        Cydevex.Extensions.Logging.TaskExtensions.FireAndForget(RunAsync());

                    async Task RunAsync()
                    {
                        var result = await ExportAsync();

                        // A null result is ignored. Canceled is tested before ErrorOccurred, and
                        // ErrorOccurred before Succeed, so only the first matching branch runs.
                        if (result != null)
                        {
                            if (result.Canceled)
                            {
                                // キャンセルの場合何もしない
                            }
                            else if (result.ErrorOccurred)
                            {
                                // エラーがあった場合、メッセージ表示
                                System.Windows.MessageBox.Show(result.Error!, "DAISY2出力に失敗しました。", System.Windows.MessageBoxButton.OK);
                            }
                            else if (result.Succeed)
                            {
                                // 成功した場合
                                if (this.OpenFolderOnFinish.Value)
                                {
                                    Explorer.OpenFolder((DirectoryPath)this.SaveFolder.Value);
                                }

                                if (this.CloseDialogOnFinish.Value)
                                {
                                    // By this point ExportAsync has returned and released its busy
                                    // scope, so CanCloseDialog allows the close.
                                    this.OnRequestClose(new DialogResult());
                                }
                            }
                        }
                    }
                })
                .AddTo(_d);

            Cancel = CanCancel.ToReactiveCommand(true).WithSubscribe(() =>
            {
                // Signals the current lock's cancellation source. When no export is running, Lock
                // is null and nothing happens.
                Lock.Value?.CancellationTokenSource.Cancel();
            })
            .AddTo(_d);

            async Task<Daisy2ExportResult> ExportAsync()
            {
                try
                {
                    // The busy scope covers the whole method, including the exception path, so
                    // IsRunning is cleared however the export ends.
                    using var _ = IsRunning.ProcessStart();

                    // Clears the text left by the previous run before new errors are appended.
                    Error.Value = "";
                    // 生成クラスの生成
                    using var item = new Daisy2Generator(
                        _lockProcessService,
                        _readingBuilder,
                        _settingManager,
                        fileListItem,
                        documentData)
                    {
                        SaveFolder = SaveFolder.Value,
                        DocumentTitle = DocumentTitle.Value,
                        Identifier = Identifier.Value,
                        Language = Language.Value,
                        Creator = Creator.Value,
                        Generator = Generator.Value
                    };

                    // The lock is published before awaiting, so Cancel becomes enabled while the
                    // export runs.
                    this.Lock.Value = item.LockProcess;
                    // Each error message is appended with CRLF. The subscription ends when the
                    // method exits.
                    using var disposable = item.Errors.Subscribe(s => Error.Value += s + "\r\n");

                    var result = await item.ExportAsync();
                    return result;

                }
                catch (Exception ex)
                {
                    // The exception message is appended without a trailing newline and is also
                    // returned in the result, where RunAsync shows it in a message box.
                    this.Error.Value += ex.Message;
                    return new Daisy2ExportResult(false, false, true, ex.Message);
                }
                finally
                {
                    // Resetting Lock disables Cancel again, whether the export succeeded, was
                    // cancelled or threw.
                    this.Lock.Value = null;
                }
            }

        }

        public BusyNotifier IsRunning { get; }
        public ReactivePropertySlim<string> SaveFolder { get; }
        public ReactivePropertySlim<string> DocumentTitle { get; }
        public ReactivePropertySlim<string> Creator { get; }
        public ReactivePropertySlim<string> Identifier { get; }
        public ReactivePropertySlim<string> Generator { get; }
        public ReactivePropertySlim<Cydevex.Extensions.Languages.LanguageTag> Language { get; }
        public ReactivePropertySlim<string> Error { get; }
        public ReactivePropertySlim<bool> OpenFolderOnFinish { get; }
        public ReactivePropertySlim<bool> CloseDialogOnFinish { get; }
        public ReactivePropertySlim<Daisy2ExportResult> LastResult { get; }
        public ReactivePropertySlim<ILockProcess?> Lock { get; }

        public IReadOnlyReactiveProperty<bool> ShowReselect { get; }

        public IReadOnlyReactiveProperty<bool> CanExport { get; }
        public IReadOnlyReactiveProperty<bool> CanCancel { get; }

        public ReactiveCommand ShowFolderDialog { get; }
        public ReactiveCommand ReselectSaveFolder { get; }
        public ReactiveCommand GenerateIdentifier { get; }
        public ReactiveCommand Continue { get; }
        public ReactiveCommand Cancel { get; }

        #region IDisposable
        [IgnoreDataMember]
        private bool disposedValue;
        /// <summary>
        /// The finalizer passes false, so _d is not touched from the finalizer thread.
        /// </summary>
        ~DaisySaveViewModel() => Dispose(disposing: false);
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Guarded by disposedValue, so repeated calls are harmless. Managed resources are released
        /// only on the explicit Dispose path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposedValue)
                return;

            if (disposing)
            {
                _d.Dispose();
            }
            disposedValue = true;
        }


        #endregion

        public bool CanCloseDialog()
        {
            // Refuses to close while an export is running, so the generator and its subscriptions
            // are not disposed mid-run.
            if (this.IsRunning.IsBusy)
            {
                return false;
            }
            return true;
        }

        public void OnDialogClosed()
        {
            // Once the dialog has closed, every property and command is disposed, so this instance
            // cannot be reused.
            this.Dispose();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        public event Action<IDialogResult>? RequestClose;
        void OnRequestClose(IDialogResult obj)
        {
            // Raises the Prism dialog service's close request; nothing happens if no handler is
            // attached.
            this.RequestClose?.Invoke(obj);
        }
    }
}
