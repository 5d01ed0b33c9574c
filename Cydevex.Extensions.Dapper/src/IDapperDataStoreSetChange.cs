using Cydevex.Extensions.DataStore;

namespace Cydevex.Extensions.Dapper;

/// <summary>
/// Non-generic marker for the changes of any DapperDataStoreSet.
/// </summary>
public interface IDapperDataStoreSetChange
{
}

public interface IDapperDataStoreSetChange<T> : IDataSetStoreChange, IDapperDataStoreSetChange
    where T : class, IDataStoreItem
{
    /// <summary>
    /// Reverts this single change in both the database and the local list.
    /// </summary>
    void Undo();
}
