using Cydevex.Extensions.DataStore;

namespace Cydevex.Extensions.Dapper;

public interface IDapperDataStoreSetChange<T> : IDataSetStoreChange, IDapperDataStoreSetChange
    where T : class, IDataStoreItem
{
    /// <summary>
    /// Reverts this single change in both the database and the local list.
    /// </summary>
    void Undo();
}
