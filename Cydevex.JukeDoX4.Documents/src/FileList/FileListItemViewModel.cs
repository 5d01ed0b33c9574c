/*
 * Wraps one FileListItem for binding to a file-list view. It derives reactive flags from the
 * item's Data and Loading streams: data present, not loading, has metadata and has rubies. Each
 * command from the supplied IFileListItemCommands is bound to this item, with one of those flags
 * as its execution condition. The resulting commands are then turned into a context menu, and any
 * optional command the service leaves null is omitted. Every derived property, command and menu
 * item is added to the single CompositeDisposable _d, which Dispose releases exactly once.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.WPF.Menus;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX.Command;
using Cydevex.JukeDoX.FileList;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices;

namespace Cydevex.JukeDoX4.Documents.FileList
{
    /// <summary>
    /// ファイルリスト用 ファイルアイテム の ViewModel
    /// </summary>
    [Disposable("_d")]
    [Logging("StaticLogger", "_logger")]
    public sealed partial class FileListItemViewModel : IDisposable
    {
        /// <summary>
        /// <see cref="FileListItemViewModel"/> が使用するロガー
        /// </summary>
        [IgnoreDataMember]
        private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(FileListItemViewModel));
        /// <summary>
        /// <see cref="FileListItemViewModel"/> のロガー
        /// </summary>
        [IgnoreDataMember]
        private readonly ILogger<FileListItemViewModel> _logger = LogManager.CreateLogger<FileListItemViewModel>();

        /// <summary>
        /// 破棄状態 を保持
        /// </summary>
        [IgnoreDataMember]
        private bool disposedValue;
        /// <summary>
        /// 購読の破棄を行う <see cref="CompositeDisposable"/>
        /// </summary>
        [IgnoreDataMember]
        private readonly CompositeDisposable _d = [];

        /// <summary>
        /// <see cref="FileListItemViewModel"/> の新しいインスタンスを生成
        /// </summary>
        public FileListItemViewModel(FileListItem fileListItem, CompositeVoiceRegistry voiceLanguageRegistry, IFileListItemCommands fileListItemService)
        {
            FileListItem = fileListItem;
            VoiceLanguageRegistry = voiceLanguageRegistry;
            // Shared instance used as the condition for commands that must stay usable whatever
            // the item's data or loading state.
            var isTrueReactiveProperty = AlwaysTrueReactiveProperty.Instance;
            // True whenever Data holds a non-null value. It gates Save, OpenEditingExplorer and
            // the optional play, record and DAISY commands.
            DataLoaded = fileListItem.Data.Select(x => x is not null)
                .ToReadOnlyReactivePropertySlim()
                .AddTo(_d);
            // Kept as a plain observable rather than a property, so Reload's enabled state simply
            // follows the inverted values that Loading emits.
            var loadComplete = fileListItem.Loading.Select(x => !x);
            // A null Data makes x?.Metadata.Count a null int?, and comparing that with 0 yields
            // false. So no data means no property view, while three metadata entries give true.
            // The initial value is computed from the current Data.Value so the flag is right
            // before any new emission.
            var canMetadataView = fileListItem.Data.Select(x => x?.Metadata.Count > 0)
                .ToReadOnlyReactivePropertySlim(fileListItem.Data.Value?.Metadata.Count > 0 )
                .AddTo(_d);
            // Same rule for rubies. An empty rubies collection or missing data gives false and
            // leaves ShowRuby disabled.
            var canRubyView = fileListItem.Data.Select(x => x?.Rubies.Count > 0)
                .ToReadOnlyReactivePropertySlim(fileListItem.Data.Value?.Rubies.Count > 0)
                .AddTo(_d);
            // Bind ties the command to this item and its condition. Passing _d.Add lets
            // ToReactiveCommand register its inner subscriptions in _d, and the command itself is
            // added afterwards.
            Save = fileListItemService.Save.Bind(fileListItem, DataLoaded).ToReactiveCommand(_d.Add).AddTo(_d);
            OpenExplorer = fileListItemService.OpenExplorer.Bind(fileListItem, isTrueReactiveProperty).ToReactiveCommand(_d.Add).AddTo(_d);
            OpenEditingExplorer = fileListItemService.OpenEditingExplorer.Bind(fileListItem, DataLoaded).ToReactiveCommand(_d.Add).AddTo(_d);
            OpenAssociation = fileListItemService.OpenAssociation.Bind(fileListItem, isTrueReactiveProperty).ToReactiveCommand(_d.Add).AddTo(_d);
            Reload = fileListItemService.Reload.Bind(fileListItem, loadComplete).ToReactiveCommand(_d.Add).AddTo(_d);
            Remove = fileListItemService.Remove.Bind(fileListItem, isTrueReactiveProperty).ToReactiveCommand(_d.Add).AddTo(_d);
            MoveUp = fileListItemService.MoveUp.Bind(fileListItem, isTrueReactiveProperty).ToReactiveCommand(_d.Add).AddTo(_d);
            MoveDown = fileListItemService.MoveDown.Bind(fileListItem, isTrueReactiveProperty).ToReactiveCommand(_d.Add).AddTo(_d);
            // The optional commands use null-conditional access. If the service supplies no
            // PlayFile, the whole chain short-circuits and the property stays null, which
            // CreateContextMenu later checks.
            PlayFile = fileListItemService.PlayFile?.Bind(fileListItem, DataLoaded).ToReactiveCommand(_d.Add)?.AddTo(_d);
            PlayFromFile = fileListItemService.PlayFromFile?.Bind(fileListItem, DataLoaded).ToReactiveCommand(_d.Add)?.AddTo(_d);
            RecordFile = fileListItemService.RecordFile?.Bind(fileListItem, DataLoaded).ToReactiveCommand(_d.Add)?.AddTo(_d);
            SaveDaisy = fileListItemService.SaveDaisy?.Bind(fileListItem, DataLoaded).ToReactiveCommand(_d.Add)?.AddTo(_d);
            // ShowProperty and ShowRuby use the content flags instead of DataLoaded, so loaded
            // data with empty metadata or rubies still leaves them disabled.
            ShowProperty = fileListItemService.ShowProperty?.Bind(fileListItem, canMetadataView).ToReactiveCommand(_d.Add)?.AddTo(_d);
            ShowRuby = fileListItemService.ShowRuby?.Bind(fileListItem, canRubyView).ToReactiveCommand(_d.Add)?.AddTo(_d);
            // CreateContextMenu is an iterator that reads the command properties as it is
            // enumerated. This line must therefore run after every command above has been
            // assigned, or the menu would see null commands.
            ContextMenu = CreateContextMenu().ToDisposableReadOnlyList();
        }
        /// <summary>
        /// ファイルリストアイテム 読み取り専用
        /// </summary>
        public FileListItem FileListItem { get; }

        /// <summary>
        /// ボイス 言語
        /// </summary>
        public CompositeVoiceRegistry VoiceLanguageRegistry { get; }
        /// <summary>
        /// 文書の出どころ
        /// </summary>
        public DocumentOrigin DocumentOrigin => FileListItem.DocumentOrigin;

        /// <summary>
        /// 選択中 を表すリアクティブプロパティ
        /// </summary>
        public IReactiveProperty<bool> Selected => FileListItem.Selected;
        /// <summary>
        /// データのロード完了 を表す読み取り専用リアクティブプロパティ
        /// </summary>
        public IReadOnlyReactiveProperty<bool> DataLoaded { get; }

        /// <summary>
        /// ボイス 言語 を表すリアクティブプロパティ
        /// </summary>
        public ReactivePropertySlim<LanguageTag?> Language => FileListItem.Language;
        /// <summary>
        /// ボイス 言語一覧 を表す読み取り専用リアクティブプロパティ
        /// </summary>
        public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages => VoiceLanguageRegistry.Languages;

        /// <summary>
        /// コンテキストメニュー を表す読み取り専用コレクション
        /// </summary>
        public IReadOnlyList<MenuItemSource> ContextMenu { get; }

        /// <summary>
        /// 保存 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand Save { get; }
        /// <summary>
        /// エクスプローラーで開く を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand OpenExplorer { get; }
        /// <summary>
        /// 編集ファイルをエクスプローラーで開く を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand OpenEditingExplorer { get; }
        /// <summary>
        /// 既定のアプリケーションで開く を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand OpenAssociation { get; }
        /// <summary>
        /// 再読み込み を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand Reload { get; }
        /// <summary>
        /// 削除 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand Remove { get; }
        /// <summary>
        /// 上に移動 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand MoveUp { get; }
        /// <summary>
        /// 下に移動 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand MoveDown { get; }

        /// <summary>
        /// このファイルを再生 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand? PlayFile { get; }
        /// <summary>
        /// このファイルから再生 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand? PlayFromFile { get; }
        /// <summary>
        /// このファイルを録音 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand? RecordFile { get; }
        /// <summary>
        /// 文書を DAISY 2.02形式で出力する を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand? SaveDaisy { get; }
        /// <summary>
        /// このファイルのプロパティを表示 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand? ShowProperty { get; }
        /// <summary>
        /// データのルビを表示 を表す <see cref="ReactiveCommand"/>
        /// </summary>
        public ReactiveCommand? ShowRuby { get; }

        /// <summary>
        /// コンテキストメニューのアイテムを列挙
        /// </summary>
        /// <returns>コンテキストメニューのアイテム</returns>
        private IEnumerable<MenuItemSource> CreateContextMenu()
        {
            // Each menu item is added to _d so it is disposed with the view model. The yield order
            // here is the order shown in the menu, and these eight entries are always present.
            yield return new MenuItemSource("保存", Save).AddTo(_d);
            yield return new MenuItemSource("再読み込み", Reload).AddTo(_d);
            yield return new MenuItemSource("削除", Remove).AddTo(_d);
            yield return new MenuItemSource("上に移動", MoveUp).AddTo(_d);
            yield return new MenuItemSource("下に移動", MoveDown).AddTo(_d);

            // Explorer and association entries come after the list-management entries.
            yield return new MenuItemSource("エクスプローラーで開く", OpenExplorer).AddTo(_d);
            yield return new MenuItemSource("編集ファイルをエクスプローラーで開く", OpenEditingExplorer).AddTo(_d);
            yield return new MenuItemSource("既定のアプリケーションで開く", OpenAssociation).AddTo(_d);

            // Both playback commands must exist for either entry to appear. If only one is
            // supplied, neither is listed, although that command property stays non-null.
            if (PlayFile is not null && PlayFromFile is not null)
            {
                yield return new MenuItemSource("このファイルを再生", PlayFile).AddTo(_d);
                yield return new MenuItemSource("このファイルから再生", PlayFromFile).AddTo(_d);
            }
            // The remaining optional entries each depend only on their own command being supplied.
            if (RecordFile is not null)
            {
                yield return new MenuItemSource("このファイルを録音", RecordFile).AddTo(_d);
            }
            if (SaveDaisy is not null)
            {
                yield return new MenuItemSource("このファイルをDAISY2形式で出力", SaveDaisy).AddTo(_d);
            }
            if (ShowProperty is not null)
            {
                yield return new MenuItemSource("このファイルのプロパティを表示", ShowProperty).AddTo(_d);
            }
            if (ShowRuby is not null)
            {
                yield return new MenuItemSource("このファイルのルビを表示", ShowRuby).AddTo(_d);
            }
        }

        /// <summary>
        /// 不要なリソースを破棄
        /// </summary>
        /// <param name="disposing">管理されたリソースを破棄する場合に <see langword="true"/>。アンマネージリソースのみを破棄する場合は <see langword="false"/>。</param>
        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops, so _d is never disposed twice through
            // this method.
            if (disposedValue)
            {
                return;
            }
            // The finalizer passes false, so _d is touched only on an explicit Dispose and never
            // from the finalizer thread, where the managed objects it holds may already have been
            // finalized.
            if (disposing)
            {
                _d.Dispose();
            }
            // Set on both paths, so a finalizer run after an explicit Dispose also returns early.
            disposedValue = true;
        }
        /// <summary>
        /// ファイナライザー
        /// </summary>
        ~FileListItemViewModel()
        {
            // Runs only if Dispose was never called, because Dispose suppresses finalization.
            Dispose(false);
        }
        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            // Disposes the subscriptions, commands and menu items held in _d.
            Dispose(true);
            // Called after cleanup so the finalizer is skipped for an object that has already
            // released everything.
            GC.SuppressFinalize(this);
        }
    }
}
