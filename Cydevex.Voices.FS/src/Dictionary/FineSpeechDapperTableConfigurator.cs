using Dapper.FastCrud;
using Microsoft.Data.Sqlite;
using Cydevex.Voices.Dictionary.Dapper;

namespace Cydevex.Voices.FS.Dictionary;

public sealed class FineSpeechDapperTableConfigurator : IVoiceDapperModelBuilder
{
    private const string TableName = nameof(VoiceDictionaryEntry);

    /// <summary>
    /// Runs once, before the type is first used. Word alone is the primary key, matching
    /// VoiceDictionaryEntry.GetKey.
    /// </summary>
    static FineSpeechDapperTableConfigurator()
        => OrmConfiguration.RegisterEntity<VoiceDictionaryEntry>()
            .SetDialect(SqlDialect.SqLite)
            .SetTableName(TableName)
            .SetProperty(x => x.Word,
                mapping => mapping.SetDatabaseColumnName("Word").SetPrimaryKey(true))
            .SetProperty(x => x.Reading,
                mapping => mapping.SetDatabaseColumnName("Reading"))
            .SetProperty(x => x.Kind,
                mapping => mapping.SetDatabaseColumnName("Kind"));

    public void Initialize(SqliteConnection dbConnection)
    {
        CreateTable(dbConnection);
    }

    private static void CreateTable(SqliteConnection dbConnection)
    {
        // IF NOT EXISTS lets Initialize run on every start without error. The column names must
        // match the mapping in the static constructor.
        var cmd = $$"""
            CREATE TABLE IF NOT EXISTS   "{{TableName}}" (
                "Word" TEXT NOT NULL CONSTRAINT "PK_{{TableName}}" PRIMARY KEY,
                "Reading" TEXT NOT NULL,
                "Kind" INTEGER NOT NULL DEFAULT 1
            )
            """;
        using var createCmd = dbConnection.CreateCommand();
        createCmd.CommandText = cmd;
        _ = createCmd.ExecuteNonQuery();
    }
}
