/*
 * Keeps one current item for a FileListItemCollection and, on every collection change, picks it
 * again by four rules checked in order, where the first match wins. The option monitor's current
 * value is read at each change, so switching SelectNewOpenedFile takes effect from the next change
 * on.
 */
using System;
using System.Collections.Specialized;

using System.Linq;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.SourceGenerators.Disposable;

using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.Extensions.Options;
using Cydevex.JukeDoX.FileList.Setting;

namespace Cydevex.JukeDoX.FileList;

[Disposable("_d")]
public sealed partial class FileListSelector
{
    private readonly IOptionsMonitor<FileListOption> _settingManager;

    public FileListSelector(FileListItemCollection collection, IOptionsMonitor<FileListOption> settingManager)
    {
        _settingManager = settingManager;
        Collection = collection;

        InternalSelected = new ReactivePropertySlim<FileListItem?>().AddTo(_d);
        Collection.CollectionChangedAsObservable().Subscribe(OnCollectionChanged).AddTo(_d);
    }

    public FileListItemCollection Collection { get; }

    /// <summary>
    /// Public field, so writing to it directly sets the selection just as Select does.
    /// </summary>
    public ReactivePropertySlim<FileListItem?> InternalSelected;

    /// <summary>
    /// Accepts any item, including null or one not in the collection, and always reports true.
    /// </summary>
    public bool Select(FileListItem? item)
    {
        InternalSelected.Value = item;
        return true;
    }

    public IReadOnlyReactiveProperty<FileListItem?> Selected => InternalSelected;

    private void OnCollectionChanged(NotifyCollectionChangedEventArgs obj)
    {
        var first = Collection.FirstOrDefault();

        // 未選択状態で、表示対象アイテムが追加された場合は、追加されたアイテムを選択状態にする。
        if (first != null && Selected.Value == null)
        {
            Select(first);
            return;
        }

        //オプション上、新規開いたファイルを選択する設定となっていて、新規アイテムの追加操作がされた場合。
        if (_settingManager.CurrentValue.SelectNewOpenedFile && obj.Action == NotifyCollectionChangedAction.Add && obj.NewItems is { Count: > 0 })
        {
            // Only the first element of NewItems is taken.
            if (obj.NewItems[0] is FileListItem newitem)
            {
                Select(newitem);
                return;
            }
        }

        // 選択中のものが存在し、表示アイテムのすべてが削除された場合は、未選択状態とする。
        if (Selected.Value is not null && Collection.IsEmpty())
        {
            Select(null);
            return;
        }

        // 現在選択されているアイテムが表示対象から削除された場合は、先頭のアイテムを選択状態する。
        if (Selected.Value is { } selectedItem && !Collection.Contains(selectedItem))
        {
            // The empty case returned above, so FirstOrDefault here yields an item.
            Select(Collection.FirstOrDefault());
            return;
        }
    }
}
