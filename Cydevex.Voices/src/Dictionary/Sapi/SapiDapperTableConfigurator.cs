/*
 * Registers how SapiEntry maps onto a SQLite table for Dapper.FastCrud and creates that table. The
 * static constructor records the mapping in FastCrud's global OrmConfiguration before the type is
 * first used, and Initialize runs the CREATE TABLE. Word and Language together form the key in
 * both the mapping and the SQL, so they must change together.
 */
using System.Linq.Expressions;
using Dapper.FastCrud;
using Dapper.FastCrud.Mappings;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Dictionary.Dapper;

namespace Cydevex.Voices.Dictionary.Sapi;

[Logging("StaticLogger", "_logger")]
public sealed partial class SapiDapperTableConfigurator : IVoiceDapperModelBuilder
{
    /// <summary>
    /// Runs once, before the first instance is created or a static member is used, so the mapping
    /// exists before any FastCrud call on SapiEntry.
    /// </summary>
    static SapiDapperTableConfigurator()
    {
        OrmConfiguration
            .RegisterEntity<SapiEntry>()
            .SetDialect(SqlDialect.SqLite)
            .SetTableName("SapiEntry")
            .SetProperty(x => x.Word, mapping => mapping.SetDatabaseColumnName("Word").SetPrimaryKey(true))
            .SetProperty(x => x.Reading, mapping => mapping.SetDatabaseColumnName("Reading"))
            .SetProperty(x => x.LanguageText, mapping => mapping.SetDatabaseColumnName("Language").SetPrimaryKey(true))
            .SetProperty(x => x.Narrator, mapping => mapping.SetDatabaseColumnName("Narrator"))
            ;
    }

    public void Initialize(SqliteConnection dbConnection)
    {
        CreateTable(dbConnection);
    }

    private static void CreateTable(SqliteConnection dbConnection)
    {
        // IF NOT EXISTS makes repeated Initialize calls harmless, but a table that already exists
        // keeps its old shape.
        const string CreateTableSql = """
CREATE TABLE IF NOT EXISTS "SapiEntry" (
    "Word" TEXT NOT NULL,
    "Reading" TEXT NOT NULL DEFAULT '',
    "Language" TEXT NOT NULL DEFAULT '',
    "Narrator" TEXT NULL,
    CONSTRAINT "PK_SapiEntry" PRIMARY KEY ("Word", "Language")
)
""";
        using var cmd = dbConnection.CreateCommand();
        cmd.CommandText = CreateTableSql;
        cmd.ExecuteNonQuery();
    }
}
