using Microsoft.Data.Sqlite;

namespace Cydevex.Extensions.Dapper;

/// <summary>
/// Prepares one table (and its Dapper.FastCrud mapping) on the store's connection.
/// </summary>
public interface IDataStoreDapperTableConfigurator
{
    /// <summary>
    /// Runs from the store's Initialize, before any set is used.
    /// </summary>
    void Initialize(SqliteConnection dbConnection);
}
