using System.Reactive.Linq;
using System.Reactive.Subjects;
using Cydevex.Extensions.DataStore;
using Microsoft.Data.Sqlite;

namespace Cydevex.Extensions.Dapper;

/// <summary>
/// A data store whose sets write every change straight to the SQLite connection. Saving only
/// clears the undo history of the sets, since the rows are already written.
/// </summary>
public abstract class DapperDataStore : IDataStore
{
    private readonly Dictionary<Type, IDapperDataStoreSet> _sets = new();
    private readonly Subject<Functional.None> _changed = new();
    private bool disposedValue;

    /// <summary>
    /// The store owns the connection and disposes it with the sets.
    /// </summary>
    protected DapperDataStore(SqliteConnection connection)
    {
        Connection = connection;
    }

    public SqliteConnection Connection { get; }

    public virtual void Initialize()
    {
    }

    /// <summary>
    /// One set per entry type, created on first use and kept for the life of the store.
    /// </summary>
    public IDataStoreSet<T> Set<T>() where T : class, IDataStoreItem
    {
        if (_sets.TryGetValue(typeof(T), out var set))
        {
            return (DapperDataStoreSet<T>)set;
        }

        var created = new DapperDataStoreSet<T>(this);
        created.Changed += () => _changed.OnNext(Functional.None.Default);
        _sets.Add(typeof(T), created);
        return created;
    }

    /// <summary>
    /// Undoes every change of every set.
    /// </summary>
    public void Reset()
    {
        foreach (var set in _sets.Values)
        {
            set.Reset();
        }
    }

    /// <summary>
    /// Returns the number of changes that were pending; the rows are already written, so only the
    /// undo history is cleared.
    /// </summary>
    public virtual int SaveChanges(bool force = false)
    {
        var count = _sets.Values.Sum(x => x.ChangesCount);
        foreach (var set in _sets.Values)
        {
            set.ClearChange();
        }

        return count;
    }

    public bool HasChanges()
    {
        return _sets.Values.Any(x => x.ChangesCount > 0);
    }

    public IObservable<Functional.None> ObserveChange()
    {
        return _changed.AsObservable();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                foreach (var set in _sets.Values)
                {
                    ((IDisposable)set).Dispose();
                }

                _changed.Dispose();
                Connection.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
