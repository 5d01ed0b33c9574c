/*
 * Keeps a newest-first list of document origins, filled from items added to a file list, bounded
 * by a configured capacity and stored as a JSON file. The constructor subscribes to the file
 * list's add notifications, and each added item's origin goes through Register, which moves or
 * inserts it at the head and trims from the tail. Every insert and removal raises a
 * CollectionChanged event that carries the item's index. One AsyncLocker serializes registering,
 * enumerating, loading and saving. LoadAsync, SaveAsync and Save use the file path from the
 * current options, and they log and swallow any exception.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Extensions.Options;
using Reactive.Bindings.Extensions;
using Cydevex.Documents;
using Cydevex.Extensions.IO;
using Cydevex.JukeDoX.FileList.Setting;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.JukeDoX.FileList.MRU;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class MostRecentlyUsed : IReadOnlyCollection<DocumentOrigin>, INotifyCollectionChanged
{
    /// <summary>
    /// Read live, so changes to the capacity or the file path apply on the next call that reads
    /// them.
    /// </summary>
    private readonly IOptionsMonitor<FileListOption> _optionsMonitor;
    private readonly AsyncLocker _locker = new();
    /// <summary>
    /// Relaxed escaping writes non-ASCII characters as they are, and indentation keeps the saved
    /// file readable.
    /// </summary>
    private readonly JsonSerializerOptions _options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };


    public MostRecentlyUsed(IOptionsMonitor<FileListOption> optionsMonitor, FileListItemCollection fileList)
    {
        FileList = fileList;
        _optionsMonitor = optionsMonitor;
        InternalCollection = new LinkedList<DocumentOrigin>();
        // The subscription is added to _d, so it ends when this object is disposed.
        fileList.ObserveAddChangedItems<FileListItem>()
            .Subscribe(OnFileListItemAdded)
            .AddTo(_d);
    }

    public FileListItemCollection FileList { get; }
    private LinkedList<DocumentOrigin> InternalCollection { get; }
    /// <summary>
    /// Lowering the capacity does not shrink the list at once. Extra entries are dropped only on
    /// the next Register.
    /// </summary>
    public int Capacity => _optionsMonitor.CurrentValue.MostRecentlyUsedCollectionCapacity;


    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public IEnumerator<DocumentOrigin> GetEnumerator()
    {
        // The lock is held from the first MoveNext until the enumeration finishes or the
        // enumerator is disposed.
        using (_locker.Lock())
        {
            foreach (var item in InternalCollection)
                yield return item;
        }
    }


    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Count is read without taking the lock.
    /// </summary>
    public int Count => InternalCollection.Count;

    /// <summary>
    /// Moves an existing origin to the front or inserts a new one. With capacity 3 and [A,B,C],
    /// registering B removes it at index 1 and re-adds it, giving [B,A,C]. Registering D instead
    /// removes C at index 2 and gives [D,A,B].
    /// </summary>
    private void Register(DocumentOrigin newItem)
    {
        using (_locker.Lock())
        {
            if (InternalCollection.Contains(newItem))
                RemoveItem(newItem);

            // Drops oldest entries until there is room for one more, so Count never exceeds
            // Capacity after a register. The loop stops on an empty list, so a capacity of 0 or
            // less keeps only the newest entry.
            while (InternalCollection.Count > 0 && InternalCollection.Count >= Capacity)
                RemoveTail();

            AddHead(newItem);
        }
    }

    private void AddHead(DocumentOrigin newItem)
    {
        // 念のため
        if (!InternalCollection.Contains(newItem))
        {
            InternalCollection.AddFirst(newItem);
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItem, 0);
            OnCollectionChanged(e);
        }
    }

    private void RemoveItem(DocumentOrigin newItem)
    {
        if (InternalCollection.Contains(newItem))
        {
            // The removed item's index is passed on, as RemoveTail does, for lists that follow this one by index.
            var index = InternalCollection.TakeWhile(x => !x.Equals(newItem)).Count();
            InternalCollection.Remove(newItem);
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, newItem, index);
            OnCollectionChanged(e);
        }
    }

    private void RemoveTail()
    {
        var tail = InternalCollection.Last;
        if (tail is null) return;

        InternalCollection.RemoveLast();
        // After RemoveLast, Count equals the old last index: removing from three items reports
        // index 2.
        var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, tail.Value, InternalCollection.Count);
        OnCollectionChanged(e);
    }


    /// <summary>
    /// Items are added with AddHead, not Register, so a loaded file longer than Capacity is kept
    /// whole until the next register.
    /// </summary>
    public async ValueTask LoadAsync(CancellationToken cancellationToken)
    {
        using var _ = await _locker.LockAsync();
        try
        {
            var path = _optionsMonitor.CurrentValue.MostRecentlyUsedList.Path;
            if (File.Exists(path))
            {
                await using var stream = File.OpenRead(path);
                var origins = await JsonSerializer.DeserializeAsync<IEnumerable<DocumentOrigin?>>(stream, _options, cancellationToken);

                if (origins is { } v)
                    foreach (var item in v.Reverse())
                    {
                        if (item is { })
                            AddHead(item);
                    }
            }
        }
        catch (Exception x)
        {
            // A missing file is not an error and leaves the list unchanged.
            _logger.OnError()?.ZLogError(x, $"");
        }
    }


    public async ValueTask SaveAsync(CancellationToken cancellationToken)
    {
        using var _ = await _locker.LockAsync();
        try
        {
            var path = _optionsMonitor.CurrentValue.MostRecentlyUsedList.Path;
            // Read without the enumerator, which would wait for the lock held here: an async
            // holder is not known by thread, so the lock is not re-entered.
            var origins = InternalCollection.ToArray();

            // File.Create replaces any existing file with the current list.
            await using var stream = File.Create(path);
            await JsonSerializer.SerializeAsync<IEnumerable<DocumentOrigin>>(stream, origins, _options, cancellationToken);
        }
        catch (Exception x)
        {
            _logger.OnError()?.ZLogError(x, $"");
        }
    }


    public void Save()
    {
        using (_locker.Lock())
            try
            {
                var path = _optionsMonitor.CurrentValue.MostRecentlyUsedList.Path;
                var origins = AsEnumerable().ToArray();

                using var stream = File.Create(path);
                JsonSerializer.Serialize<IEnumerable<DocumentOrigin>>(stream, origins, _options);
            }
            catch (Exception x)
            {
                _logger.OnError()?.ZLogError(x, $"");
            }
    }

    private IEnumerable<DocumentOrigin> AsEnumerable() => this;

    private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        // Handlers run synchronously while the lock is held.
        CollectionChanged?.Invoke(this, e);
    }

    private void OnFileListItemAdded(FileListItem[] obj)
    {
        // Items are registered in array order, so the last item in the batch ends at the head.
        foreach (var item in obj)
            Register(item.DocumentOrigin);
    }
}
