/*
 * Non-generic view that lets callers load, reset or clear any typed set.
 */
using Cydevex.Extensions.DataStore;

namespace Cydevex.Extensions.Dapper;

public interface IDapperDataStoreSet
{
    int ChangesCount { get; }

    void Load();

    void ClearChange();

    void Reset();
}
