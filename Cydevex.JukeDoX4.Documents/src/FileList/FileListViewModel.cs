/*
 * Presents a file list for binding. Each FileListItem in the shared collection gets its own
 * FileListItemViewModel, the selector's current item is mirrored as SelectedFile, the factory's
 * loading state is exposed, and each FileListService command becomes a bindable ReactiveCommand.
 * Every subscription and derived object is added to _d, so disposing the view model tears them all
 * down. The view model is also a drag-drop target: dropped files go to the factory for insertion
 * at the drop index, while dragged rows are moved within the collection by a relative offset. The
 * context menu is built last in the constructor because its builders read the command properties
 * assigned before it.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Menus;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.FileList.Factory;
using Cydevex.JukeDoX.FileList.MRU;
using Cydevex.JukeDoX.Playback;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices;
using System.Windows;

namespace Cydevex.JukeDoX4.Documents.FileList
{
    [Disposable("_d")]
	[Logging("StaticLogger","_logger")]
    public partial class FileListViewModel:BindableBase, IDropTarget
    {
        /// <summary>
        /// The shared item collection; drag-moves and check toggling change it directly.
        /// </summary>
        private readonly FileListItemCollection _fileListItemCollection;
        /// <summary>
        /// Drives SelectedFile, selection changes from SelectFile, and the header of the file
        /// submenu.
        /// </summary>
        private readonly FileListSelector _fileListSelector;
        /// <summary>
        /// Used for drop insertion and reopening recent files, and supplies the loading state.
        /// </summary>
        private readonly FileListItemFactory _factory;

        public FileListViewModel(FileListItemCollection fileListItemCollection, FileListSelector fileListSelector, IDocumentContext dataSelector, FileListItemFactory factory, FileListService fileListService, FileListItemService fileListItemService, CompositeVoiceRegistry voiceLanguageRegistry, MostRecentlyUsed mostRecentlyUsed, IContainerProvider provider)
        {
            _fileListItemCollection = fileListItemCollection;
            _fileListSelector = fileListSelector;
            _factory = factory;

            Reactive.Bindings.Extensions.IDisposableExtensions.AddTo<ReadOnlyReactivePropertySlim<bool>>(dataSelector.SelectedDocument.Select(x => x!=null).ToReadOnlyReactivePropertySlim<bool>(false, ReactivePropertyMode.Default, null), (ICollection<IDisposable>)this._d);
            // Mirrors the model collection: a FileListItemViewModel is created for each added
            // FileListItem, and the collection follows the source's change notifications. The
            // final true lets the collection dispose elements it drops.
            FileListItemViewModels = ReadOnlyReactiveCollection.ToReadOnlyReactiveCollection<FileListItem,FileListItemViewModel>(fileListItemCollection,
                                                                                                                               ReadOnlyReactiveCollection.ToCollectionChanged<FileListItem>((INotifyCollectionChanged)fileListItemCollection),
                                                                                                                               (Func<FileListItem, FileListItemViewModel>)(item => new FileListItemViewModel(item, voiceLanguageRegistry, fileListItemService)), (IScheduler)null, true).AddTo<ReadOnlyReactiveCollection<FileListItemViewModel>>(this._d);
            // Maps the selected FileListItem to its view model by a linear Equals search. A null
            // selection, or an item with no view model, yields null. This line must come after
            // FileListItemViewModels is assigned, because both the lambda and the seed value
            // search that collection.
            SelectedFile = IDisposableExtensions.AddTo<ReadOnlyReactivePropertySlim<FileListItemViewModel>>(
                _fileListSelector.Selected.Select((Func<FileListItem, FileListItemViewModel>)(x => this.FileListItemViewModels.FirstOrDefault<FileListItemViewModel>((Func<FileListItemViewModel, bool>)(vm => vm.FileListItem.Equals(x))))).ToReadOnlyReactivePropertySlim(FileListItemViewModels.FirstOrDefault<FileListItemViewModel>(vm => vm.FileListItem.Equals(_fileListSelector.Selected.Value))!),
                (ICollection<IDisposable>)_d);
            // Each change to LoadingItems re-reads the whole list and rebuilds the text. StartWith
            // covers items that are already loading at construction. For two loading files a.txt
            // and b.txt, the text is two lines joined by CRLF, each a file name followed by the
            // fixed suffix.
            LoadingText=IDisposableExtensions.AddTo<ReadOnlyReactivePropertySlim<string>>(
                factory.LoadingItems.CollectionChangedAsObservable().Select(_ => factory.LoadingItems).StartWith(factory.LoadingItems).Select<IReadOnlyList<FileListItem>,string>(ToLoadingText).ToReadOnlyReactivePropertySlim(string.Empty),
                (ICollection<IDisposable>)_d);
            // Seeded with the factory's current value, so a binding sees the right state before
            // the first change.
            IsLoading = factory.IsLoading.ToReadOnlyReactivePropertySlim(factory.IsLoading.Value).AddTo(_d);
            // The parameter is object because OnSelectFile accepts either an item view model or a
            // raw FileListItem.
            SelectFile = new ReactiveCommand<object>().WithSubscribe(OnSelectFile).AddTo(_d);
            // The recent files follow the list newest first; the chosen one is opened again.
            RecentFiles = mostRecentlyUsed.ToReadOnlyReactiveCollection(mostRecentlyUsed.ToCollectionChanged<DocumentOrigin>()).AddTo(_d);
            OpenRecentFile = new ReactiveCommand<object>().WithSubscribe(OnOpenRecentFile).AddTo(_d);

            // Each service command becomes a ReactiveCommand. The lambda receives the disposable
            // the conversion creates and registers it with _d.
            OpenFile = fileListService.OpenFile.ToReactiveCommand(d => d.AddTo(_d));
            OpenFolder=fileListService.OpenFolder.ToReactiveCommand(d => d.AddTo(_d));


            CreateEmptyFile = fileListService.CreateEmptyFile.ToReactiveCommand(d => d.AddTo(_d));
            CreateFromClipboard = fileListService.CreateFromClipboard.ToReactiveCommand(d => d.AddTo(_d));
            SelectALl = fileListService.SelectALl.ToReactiveCommand(d => d.AddTo(_d));
            MoveUpChecked = fileListService.MoveUpChecked.ToReactiveCommand(d => d.AddTo(_d));
            MoveDownChecked = fileListService.MoveDownChecked.ToReactiveCommand(d => d.AddTo(_d));
            RemoveChecked = fileListService.RemoveChecked.ToReactiveCommand(d => d.AddTo(_d));
            Save = fileListService.Save.ToReactiveCommand(d => d.AddTo(_d));
            Reload = fileListService.Reload.ToReactiveCommand(d => d.AddTo(_d));
            Remove = fileListService.Remove.ToReactiveCommand(d => d.AddTo(_d));
            OpenExplorer = fileListService.OpenExplorer.ToReactiveCommand(d => d.AddTo(_d));
            OpenEditingExplorer = fileListService.OpenEditingExplorer.ToReactiveCommand(d => d.AddTo(_d));
            OpenAssociation = fileListService.OpenAssociation.ToReactiveCommand(d => d.AddTo(_d));
            MoveUp = fileListService.MoveUp.ToReactiveCommand(d => d.AddTo(_d));
            MoveDown = fileListService.MoveDown.ToReactiveCommand(d => d.AddTo(_d));
            // The playback, recording, DAISY, property and ruby commands may be null on the
            // service. The null-conditional leaves the matching property null, and the menu
            // builders skip null commands.
            PlayFile = fileListService.PlayFile?.ToReactiveCommand(d => d.AddTo(_d));
            PlayFromFile = fileListService.PlayFromFile?.ToReactiveCommand(d => d.AddTo(_d));
            PlayCheckedFiles = fileListService.PlayCheckedFiles?.ToReactiveCommand(d => d.AddTo(_d));
            RecordFile=fileListService.RecordFile?.ToReactiveCommand(d => d.AddTo(_d));
            SaveDaisy = fileListService.SaveDaisy?.ToReactiveCommand(d => d.AddTo(_d));
            ShowProperty=fileListService.ShowProperty?.ToReactiveCommand(d => d.AddTo(_d));
            ShowRuby=fileListService.ShowRuby?.ToReactiveCommand(d => d.AddTo(_d));

            // Combines the two collection flags into a tri-state value through ToState. It is
            // seeded from their current values so the first read is correct without waiting for a
            // change.
            CheckState = fileListItemCollection.AnySelected.CombineLatest(fileListItemCollection.AllSelected, ToState)
                                               .ToReadOnlyReactivePropertySlim(ToState(fileListItemCollection.AnySelected.Value, fileListItemCollection.AllSelected.Value)!)
                                               .AddTo(_d);
            // Flips the checks of all items, based on CheckState.
            ToggleCheck = new ReactiveCommand().WithSubscribe(OnToggleCheck,disposable=>disposable.AddTo(_d)).AddTo(_d);
            // ToArray runs both iterators now, so the menu is fixed at construction; commands
            // resolved later would not appear.
            ContextMenu=CreateContextMenu(provider).ToArray();
        }
        public IReadOnlyReactiveProperty<FileListItemViewModel> SelectedFile { get; }
        public ReadOnlyReactiveCollection<FileListItemViewModel> FileListItemViewModels { get; }
        public ReadOnlyReactivePropertySlim<string> LoadingText { get; }
        public ReadOnlyReactivePropertySlim<bool> IsLoading { get; }

        public IReadOnlyList<MenuItemSource> ContextMenu { get; }
        public ReactiveCommand<object> SelectFile { get; }
        public ReadOnlyReactiveCollection<DocumentOrigin> RecentFiles { get; }
        public ReactiveCommand<object> OpenRecentFile { get; }
        public ReactiveCommand OpenFile { get; }
        public ReactiveCommand OpenFolder { get; }
        public ReactiveCommand CreateEmptyFile { get; }
        public ReactiveCommand CreateFromClipboard { get; }
        public ReactiveCommand SelectALl { get; }
        public ReactiveCommand MoveUpChecked { get; }
        public ReactiveCommand MoveDownChecked { get; }
        public ReactiveCommand RemoveChecked { get; }
        public ReactiveCommand Save { get; }
        public ReactiveCommand Reload { get; }
        public ReactiveCommand Remove { get; }
        public ReactiveCommand OpenExplorer { get; }
        public ReactiveCommand OpenEditingExplorer { get; }
        public ReactiveCommand OpenAssociation { get; }
        public ReactiveCommand MoveUp { get; }
        public ReactiveCommand MoveDown { get; }
        public ReactiveCommand? PlayFile { get; }
        public ReactiveCommand? PlayFromFile { get; }
        public ReactiveCommand? PlayCheckedFiles { get; }
        public ReactiveCommand? RecordFile { get; }
        public ReactiveCommand? SaveDaisy { get; }
        public ReactiveCommand? ShowProperty { get; }
        public ReactiveCommand? ShowRuby { get; }
        public ReadOnlyReactivePropertySlim<bool?> CheckState { get; }
        public ReactiveCommand ToggleCheck { get; }

        /// <summary>
        /// Sets what the drag adorner shows. External data with a file list is shown as a copy, and
        /// a dragged row as a move, both with an insert marker. Other non-IDataObject data is
        /// refused. An IDataObject without files leaves Effects as it was.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            if( dropInfo.Data is IDataObject data)
            {
                if (data.GetDataPresent(DataFormats.FileDrop))
                {
                    dropInfo.Effects = DragDropEffects.Copy;
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                }
            }else if (dropInfo.Data is FileListItemViewModel)
            {
                dropInfo.Effects = DragDropEffects.Move;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }else
            {
                dropInfo.Effects=DragDropEffects.None;
            }
        }

        /// <summary>
        /// Handles two cases: files dropped from outside, and a row dragged within the list.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            if(dropInfo.Data is DataObject dataObject)
            {
                if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    var list = dataObject.GetFileDropList().OfType<string>();
                    // Paths are inserted at the drop position. The insert is started but not
                    // awaited, so Drop returns before the items exist.
                    _factory.InsertFromPathAsync(list, dropInfo.InsertIndex,CancellationToken.None).FireAndForget();

                }
            }
            else
            {
                // For an internal drag, the row comes from DragInfo.Data, the source of the drag,
                // not from dropInfo.Data.
                if (dropInfo.DragInfo.Data is FileListItemViewModel target)
                {
                    int sourceIndex = dropInfo.DragInfo.SourceIndex;
                    int insertIndex = dropInfo.InsertIndex;
                    // to index変更
                    if (sourceIndex == insertIndex) // 同位置なので処理的には何もしなくていい
                    {
                        return;
                    }
                    // 早い位置から遅い位置に動かす場合は挿入位置が１個ズレるので補正
                    if (insertIndex > sourceIndex)
                    {
                        insertIndex -= 1;
                    }
                    // Move takes a relative offset, not a target index. Example: source 1, insert
                    // 4, adjusted to 3, diff 2, so the item moves two places down. Source 3,
                    // insert 0 gives diff -3.
                    int diff = insertIndex - sourceIndex;

                    this._fileListItemCollection.Move(target.FileListItem, diff);
                }
            }
        }

        /// <summary>
        /// Produces one line per loading item, using the file name from its DocumentOrigin.
        /// </summary>
        private string ToLoadingText(IReadOnlyList<FileListItem> items)
        {
            return items.Select(x => x.DocumentOrigin.FileName + " を読み込み中").JoinString("\r\n");
        }


        /// <summary>
        /// Yields the top-level menu in display order: creation and add commands, select all, the
        /// checked-item actions, an optional play history, and last a submenu for the selected
        /// file. The checked-item play entry appears only when the service provides that command.
        /// </summary>
        private System.Collections.Generic.IEnumerable<MenuItemSource> CreateContextMenu(IContainerProvider provider)
        {
            yield return new MenuItemSource("新規ファイル",CreateEmptyFile).AddTo(_d);
            yield return new MenuItemSource("クリップボードから貼り付け", CreateFromClipboard).AddTo(_d);
            yield return new MenuItemSource("追加", OpenFile).AddTo(_d);
            yield return new MenuItemSource("フォルダーを追加",OpenFolder).AddTo(_d);
            yield return new MenuItemSource("すべて選択", SelectALl).AddTo(_d);
            if(PlayCheckedFiles!=null)yield return new MenuItemSource("チェックを付けたファイルを再生",PlayCheckedFiles);
            yield return new MenuItemSource("チェックをすべて削除",RemoveChecked).AddTo(_d);
            yield return new MenuItemSource("チェックをすべて上に移動",MoveUpChecked).AddTo(_d);
            yield return new MenuItemSource("チェックをすべて下に移動",MoveDownChecked).AddTo(_d);

            // TryResolve lets the menu work without a registered IPlayService; the history submenu
            // is simply left out.
            var playService = provider.TryResolve<IPlayService>();

            if (playService!=null)
            {
                // Each history procedure becomes a menu item whose header is the procedure's State
                // and whose enable check and action call the procedure. The converted list follows
                // the history as it changes.
                var items = playService.FileListHistory.ToConverted(procedure=>new MenuItemSource(procedure.State, null, procedure.CanExecute,procedure.Execute), true)
                                       .AddTo(_d);
                yield return new MenuItemSource("再生履歴", items);
            }

            // The submenu header follows the selection: the selected file's name, or a fixed
            // placeholder when nothing is selected.
            var header=_fileListSelector.Selected.Select(x=>x?.DocumentOrigin.FileName??"ファイルが選択されていません");
            var fileMenuItems=CreateFileContextMenu().ToReadOnlyList().ToReadOnlyObservableList();
            yield return new MenuItemSource(header,fileMenuItems);
        }
        /// <summary>
        /// Yields the entries for the selected file. The three play entries appear only as a group,
        /// when all three commands exist; each other optional entry depends only on its own
        /// command.
        /// </summary>
        private System.Collections.Generic.IEnumerable<MenuItemSource> CreateFileContextMenu()
        {
            yield return new MenuItemSource("保存", Save).AddTo(_d);
            yield return new MenuItemSource("再読み込み", Reload).AddTo(_d);
            yield return new MenuItemSource("削除", Remove).AddTo(_d);
            yield return new MenuItemSource("エクスプローラーで開く", OpenExplorer).AddTo(_d);
            yield return new MenuItemSource("編集ファイルをエクスプローラーで開く", OpenEditingExplorer).AddTo(_d);
            yield return new MenuItemSource("既定のアプリケーションで開く", OpenAssociation).AddTo(_d);
            yield return new MenuItemSource("上に移動", MoveUp).AddTo(_d);
            yield return new MenuItemSource("下に移動", MoveDown).AddTo(_d);

            if (PlayFile != null && PlayFromFile != null && PlayCheckedFiles != null)
            {
                yield return new MenuItemSource("ファイルを再生", PlayFile).AddTo(_d);
                yield return new MenuItemSource("ファイルから再生", PlayFromFile).AddTo(_d);
                yield return new MenuItemSource("チェックを付けたファイルを再生", PlayCheckedFiles).AddTo(_d);
            }
            if (RecordFile != null) yield return new MenuItemSource("ファイルを録音", RecordFile).AddTo(_d);
            if (SaveDaisy != null) yield return new MenuItemSource("DAISY2形式で出力", SaveDaisy).AddTo(_d);
            if (ShowProperty != null) yield return new MenuItemSource("プロパティを表示", ShowProperty).AddTo(_d);
            if (ShowRuby != null) yield return new MenuItemSource("ルビを表示", ShowRuby).AddTo(_d);

        }

        /// <summary>
        /// Selects through the selector, which then updates SelectedFile through the subscription
        /// in the constructor. Parameters of any other type are ignored.
        /// </summary>
        private void OnSelectFile(object obj)
        {
            if(obj is  FileListItemViewModel vm)
            {
                _fileListSelector.Select(vm.FileListItem);
            }
            else if(obj is FileListItem item)
            {
                _fileListSelector.Select(item);
            }
        }

        /// <summary>
        /// Only a DocumentOrigin parameter does anything. The reopen is started and not awaited.
        /// </summary>
        private void OnOpenRecentFile(object obj)
        {
            if (obj is DocumentOrigin documentOrigin)
            {
                _factory.OpenUsedAsync(documentOrigin, CancellationToken.None).FireAndForget();
            }
        }

        /// <summary>
        /// Order matters: all is tested first, so all=true gives true whatever any is. Otherwise no
        /// checks give false, and a partial set gives null. Examples: (true,true) gives true,
        /// (false,false) gives false, (true,false) gives null.
        /// </summary>
        private static bool? ToState(bool any, bool all)
        {
            if (all)
            {
                return true;
            }
            if (!any)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// When every item is checked (true), all are unchecked. When none or only some are checked
        /// (false or null), all are checked. With three items and one checked, CheckState is null,
        /// so check becomes true and all three get checked.
        /// </summary>
        private void OnToggleCheck()
        {
            bool check = CheckState.Value != true;
            foreach (var item in _fileListItemCollection)
            {
                item.Selected.Value = check;
            }
        }
    }
}
