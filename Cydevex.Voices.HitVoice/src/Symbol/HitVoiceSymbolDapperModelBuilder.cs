/*
 * Registers a Dapper.FastCrud mapping of HitVoiceSymEntry to an SQLite table and creates that
 * table on demand. The static constructor sets up the mapping once, and Initialize runs the DDL.
 * The column names and primary key in both places must stay in agreement.
 */
using System.Data.Common;

using Dapper.FastCrud;

using Microsoft.Data.Sqlite;

using Cydevex.Voices.Dictionary.Dapper;

using ZLogger;

namespace Cydevex.Voices.HitVoice.Symbol;

public sealed class HitVoiceSymbolDapperModelBuilder : IVoiceDapperModelBuilder
{
    /// <summary>
    /// A static constructor runs once, before the type is first used, so the mapping is in place
    /// before any Initialize call.
    /// </summary>
    static HitVoiceSymbolDapperModelBuilder()
    {
        _ = OrmConfiguration.RegisterEntity<HitVoiceSymEntry>()
            .SetDialect(SqlDialect.SqLite)
            .SetTableName(nameof(HitVoiceSymEntry))
            .SetProperty(x => x.Word, mapping => mapping.SetDatabaseColumnName("Word").SetPrimaryKey(true))
            .SetProperty(x => x.Sym, mapping => mapping.SetDatabaseColumnName("Sym"))
            .SetProperty(x => x.Narrator, mapping => mapping.SetDatabaseColumnName("Narrator"));

    }

    public void Initialize(SqliteConnection dbConnection)
    {
        CreateTable(dbConnection);
    }

    private static void CreateTable(SqliteConnection dbConnection)
    {
        // IF NOT EXISTS makes repeated Initialize calls harmless on an existing database. Narrator
        // is the only nullable column.
        const string sql = """
        CREATE TABLE IF NOT EXISTS  "HitVoiceSymEntry" (
            "Word" TEXT NOT NULL CONSTRAINT "PK_HitVoiceSymEntry" PRIMARY KEY,
            "Sym" TEXT NOT NULL,
            "Narrator" TEXT NULL
        )
        """;
        using (var command = dbConnection.CreateCommand())
        {
            command.CommandText = sql;

            _ = command.ExecuteNonQuery();
        }
    }

}
