/*
 * Keeps a local list of T rows in step with a SQLite table through Dapper.FastCrud, and records
 * every add, remove and update as an undoable change. Each mutating method first reads the stored
 * row by the entry's key, writes to the database, adjusts the local list, and pushes a change
 * record onto ChangeStack. It then updates LastChange and Changes and raises Changed. Undo pops
 * the newest record and reverses it in both the table and the list, while Reset reverses all
 * records and clears the history. The nested change records reach back into the set's connection,
 * list and key lookup to do this.
 */
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.DataStore;
using Dapper.FastCrud;
using Microsoft.Data.Sqlite;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.Dapper;

[Disposable("_d")]
public sealed class DapperDataStoreSet<T> : IDataStoreSet<T>, IDapperDataStoreSet, IDisposable
    where T : class, IDataStoreItem
{
    /// <summary>
    /// The newest change is on top, and Changes is set to its Count after each push, pop or clear.
    /// </summary>
    internal Stack<IDapperDataStoreSetChange<T>> ChangeStack { get; } = new();

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new CompositeDisposable();

    public DapperDataStoreSet(DapperDataStore dataStore)
    {
        this._lastChange = new ReactivePropertySlim<IDataSetStoreChange?>().AddTo(this._d);
        this._changes = new ReactivePropertySlim<int>(0).AddTo(this._d);
        this.DataStore = dataStore;
        InternalItems = new ObservableList<T>();
    }

    internal ObservableList<T> InternalItems { get; }

    public DapperDataStore DataStore { get; }

    public SqliteConnection Connection => this.DataStore.Connection;

    public int ChangesCount => ChangeStack.Count;

    /// <summary>
    /// Forgets the history only: the table and the local list keep their current contents, so a
    /// later Undo or Reset cannot reverse earlier edits.
    /// </summary>
    public void ClearChange()
    {
        this.ChangeStack.Clear();
        this._lastChange.Value = null;
        this._changes.Value = this.ChangeStack.Count;
    }

    readonly ReactivePropertySlim<IDataSetStoreChange?> _lastChange;
    readonly ReactivePropertySlim<int> _changes;

    public IReadonlyObservableList<T> Local => InternalItems;

    public IReadOnlyReactiveProperty<IDataSetStoreChange?> LastChange => _lastChange;

    public IReadOnlyReactiveProperty<int> Changes => _changes;

    public void Load()
    {
        // The clear and refill run inside the scope returned by Start, and Changed is raised once
        // for the whole reload.
        using (InternalItems.Start())
        {
            InternalItems.Clear();
            foreach (var item in Connection.Find<T>())
            {
                InternalItems.Add(item);
            }
            OnChanged();
        }
    }

    /// <summary>
    /// Queries the table afresh without touching Local or the change history.
    /// </summary>
    public IEnumerable<T> GetLatest()
    {
        return Connection.Find<T>();
    }

    public T? Find(T entry)
    {
        return Connection.Get<T>(entry);
    }

    public void Add(T entry)
    {
        // Get looks the row up by the entry's key, so an existing key makes Add fail before
        // anything is written.
        if (Connection.Get<T>(entry) is not null)
        {
            throw new InvalidOperationException();
        }
        Connection.Insert(entry);
        InternalItems.Add(entry);
        // The position is read back after adding so that the change record holds where the item
        // landed.
        var index = InternalItems.IndexOf(entry);
        var change = new AddDapperDataStoreSetChange(entry, index, this);
        ChangeStack.Push(change);
        _lastChange.Value = change;
        _changes.Value = ChangeStack.Count;
        OnChanged();
    }

    public void Remove(T entry)
    {

        // The stored row, not the caller's entry, is deleted and kept for Undo, so undoing
        // restores what the table held.
        var target = Connection.Get<T>(entry);
        if (target is null)
        {
            return;
        }
        Connection.Delete(target);
        // Index is -1 when the row was in the table but not in Local; the change is still
        // recorded, and undoing it then only reinserts the row into the table.
        var index = this.IndexOfSameKey(target);
        if (index >= 0)
        {
            InternalItems.RemoveAt(index);
        }
        var change = new RemoveDapperDataStoreSetChange(target, index, this);
        ChangeStack.Push(change);
        _lastChange.Value = change;
        _changes.Value = ChangeStack.Count;
        OnChanged();
    }

    public void Change(T entry)
    {
        var target = Connection.Get<T>(entry);
        if (target is null)
        {
            return;
        }
        // An entry equal to the stored row is a no-op: nothing is written and no change is pushed.
        if (target.Equals(entry))
        {
            return;
        }
        Connection.Update(entry);
        var index = this.IndexOfSameKey(target);
        if (index >= 0)
        {
            InternalItems[index] = entry;
        }
        // Keeps the old stored row so that undoing can write it back.
        var change = new UpdateDapperDataStoreSetChange(target, entry, index, this);
        ChangeStack.Push(change);
        _lastChange.Value = change;
        _changes.Value = ChangeStack.Count;
        OnChanged();
    }

    /// <summary>
    /// Finds the local item whose key sequence matches, comparing element by element with default
    /// equality; for example, keys {1, "a"} and {1, "a"} match. Returns -1 when no item matches.
    /// </summary>
    private int IndexOfSameKey(T entry)
    {
        var key = entry.GetKey();
        var same = this.InternalItems.FirstOrDefault(x => ((object[])x.GetKey()).SequenceEqual(key));
        if (same is null)
        {
            return -1;
        }
        return this.InternalItems.IndexOf(same);
    }

    public void Upsert(T entry)
    {
        // An absent key adds, an equal row does nothing, and a differing row updates; Change
        // repeats the lookup itself.
        var target = this.Find(entry);
        if (target is null)
        {
            this.Add(entry);
        }
        else if (target.Equals(entry))
        {

        }
        else
        {
            this.Change(entry);
        }
    }

    public void Replace(T entry)
    {
        // Works like Upsert but requires the key to exist already.
        var target = this.Find(entry);
        if (target is null)
        {
            throw new ArgumentException($"{entry}と同じキーの項目が存在しません。");
        }
        else if (target.Equals(entry))
        {

        }
        else
        {
            this.Change(entry);
        }
    }

    public void Undo()
    {
        // List notifications are held back during the undo and replaced by one Reset afterwards.
        using (InternalItems.Suppress())
        {
            if (ChangeStack.TryPop(out var last))
            {
                last.Undo();
                // LastChange falls back to the new top record, or to null when the history is
                // empty.
                _lastChange.Value = ChangeStack.TryPeek(out var next) ? next : null;
                _changes.Value = ChangeStack.Count;
            }
        }
        InternalItems.Reset();
    }

    public void Reset()
    {
        using (InternalItems.Suppress())
        {
            // Stack.ToArray lists the newest change first, so edits are reversed in the opposite
            // order to how they were made; ClearChange then empties the stack.
            foreach (var edit in ChangeStack.ToArray())
            {
                edit.Undo();
            }
        }
        ClearChange();
        InternalItems.Reset();
    }

    public event Action? Changed;

    private void OnChanged()
    {
        this.Changed?.Invoke();
    }

    [IgnoreDataMember]
    private bool disposedValue;

    /// <summary>
    /// The finalizer path only sets the flag; the reactive properties in _d are disposed only
    /// through Dispose().
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                this._d.Dispose();
            }

            disposedValue = true;
        }
    }

    ~DapperDataStoreSet()
    {
        Dispose(disposing: false);
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private sealed record AddDapperDataStoreSetChange(T Added, int Index, DapperDataStoreSet<T> DataStoreSet) : IDapperDataStoreSetChange<T>
    {
        public void Undo()
        {
            this.DataStoreSet.Connection.Delete<T>(this.Added);
            // Looks the item up by key rather than using the stored Index, since later edits may
            // have moved it.
            var index = this.DataStoreSet.IndexOfSameKey(this.Added);
            if (index >= 0)
            {
                this.DataStoreSet.InternalItems.RemoveAt(index);
            }
            this.DataStoreSet.OnChanged();
        }
    }

    private sealed record RemoveDapperDataStoreSetChange(T Removed, int Index, DapperDataStoreSet<T> DataStoreSet) : IDapperDataStoreSetChange<T>
    {
        public void Undo()
        {
            this.DataStoreSet.Connection.Insert(this.Removed);
            // Puts the item back at the position it had when it was removed; an item that was not
            // in the list (Index -1) is only written back to the table.
            if (this.Index >= 0)
            {
                this.DataStoreSet.InternalItems.Insert(this.Index, this.Removed);
            }
            this.DataStoreSet.OnChanged();
        }
    }

    private sealed record UpdateDapperDataStoreSetChange(T Removed, T Added, int Index, DapperDataStoreSet<T> DataStoreSet) : IDapperDataStoreSetChange<T>
    {
        public void Undo()
        {
            // Writes the earlier row back to the table and swaps it into the list at the position
            // of the matching key.
            this.DataStoreSet.Connection.Update(this.Removed);
            var index = this.DataStoreSet.IndexOfSameKey(this.Removed);
            if (index >= 0)
            {
                this.DataStoreSet.InternalItems[index] = this.Removed;
            }
            this.DataStoreSet.OnChanged();
        }
    }
}
