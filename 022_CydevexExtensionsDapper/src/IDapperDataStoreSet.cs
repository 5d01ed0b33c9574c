using Cydevex.Extensions.DataStore;
using Cydevex.SourceGenerators.PropertyDependsOn;

namespace Cydevex.Extensions.Dapper;

/// <summary>
/// Non-generic view, so sets of different item types can be loaded or cleared together.
/// </summary>
public interface IDapperDataStoreSet
{
    int ChangesCount { get; }

    void Load();

    void ClearChange();
}
