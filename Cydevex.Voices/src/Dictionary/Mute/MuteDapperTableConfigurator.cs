/*
 * Maps MuteEntry to a SQLite table of the same name for Dapper.FastCrud and creates that table
 * when asked. The static constructor registers the mapping before the class is first used, with
 * Word as the primary key. Initialize runs CREATE TABLE IF NOT EXISTS on the given connection, so
 * repeated calls leave an existing table and its rows unchanged.
 */
using Cydevex.Extensions.Dapper;
using Cydevex.Voices.Dictionary.Dapper;
using Dapper.FastCrud;
using Dapper.FastCrud.Mappings;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using ZLogger;

namespace Cydevex.Voices.Dictionary.Mute;

public class MuteDapperTableConfigurator : IVoiceDapperModelBuilder
{
    private const string TableName = nameof(MuteEntry);

    /// <summary>
    /// The column names set here must match the DDL in CreateTable, because FastCrud builds its SQL
    /// from this mapping.
    /// </summary>
    static MuteDapperTableConfigurator()
        => OrmConfiguration.RegisterEntity<MuteEntry>()
            .SetDialect(SqlDialect.SqLite)
            .SetTableName(TableName)
            .SetProperty(x => x.Word,
                mapping => mapping.SetDatabaseColumnName("Word").SetPrimaryKey(true))
            .SetProperty(x => x.Engine,
                mapping => mapping.SetDatabaseColumnName("Engine"))
            .SetProperty(x => x.Narrator,
                mapping => mapping.SetDatabaseColumnName("Narrator"));

    public void Initialize(SqliteConnection dbConnection)
    {
        CreateTable(dbConnection);
    }

    private static void CreateTable(SqliteConnection dbConnection)
    {
        // The doubled braces mean only TableName is interpolated. Word is a NOT NULL primary key,
        // so a second row with the same word breaks the constraint.
        var cmd = $$"""
            CREATE TABLE IF NOT EXISTS   "{{TableName}}" (
                "Word" TEXT NOT NULL CONSTRAINT "PK_{{TableName}}" PRIMARY KEY,
                "Engine" TEXT NULL,
                "Narrator" TEXT NULL
            )
            """;
        using var createCmd = dbConnection.CreateCommand();
        createCmd.CommandText = cmd;
        // The affected-row count is discarded.
        _ = createCmd.ExecuteNonQuery();
    }
}
