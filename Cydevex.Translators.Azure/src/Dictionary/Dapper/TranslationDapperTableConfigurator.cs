/*
 * Sets up SQLite storage for AzureTranslationEntry. The static constructor registers the
 * Dapper.FastCrud entity mapping once, before the type is first used. Initialize creates the
 * matching table if it is absent. The mapping and the CREATE TABLE statement must agree on the
 * table name, the columns and the composite key.
 */
using System.Runtime.Serialization;
using Dapper;
using Dapper.FastCrud;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Dictionary;

namespace Cydevex.Translators.Azure.Dictionary.Dapper;

[Logging("StaticLogger")]
public sealed partial class TranslationDapperTableConfigurator : ITranslationDapperTableConfigurator
{
    [IgnoreDataMember] private readonly ILogger<TranslationDapperTableConfigurator> _logger = LogManager.CreateLogger<TranslationDapperTableConfigurator>();

    static TranslationDapperTableConfigurator()
    {
        OrmConfiguration.RegisterEntity<AzureTranslationEntry>()
            .SetDialect(SqlDialect.SqLite)
            .SetTableName("AzureTranslationEntry")
            .SetProperty(x => x.TranslateFrom, mapping => mapping.SetDatabaseColumnName("TranslateFrom").SetPrimaryKey(true))
            .SetProperty(x => x.TranslateTo, mapping => mapping.SetDatabaseColumnName("TranslateTo"))
            .SetProperty(x => x.TranslateFromLanguageText, mapping => mapping.SetDatabaseColumnName("TranslateFromLanguage"))
            .SetProperty(x => x.TranslateToLanguageText, mapping => mapping.SetDatabaseColumnName("TranslateToLanguage").SetPrimaryKey(true));
    }

    public void Initialize(SqliteConnection dbConnection)
    {
        CreateTable(dbConnection);
    }

    private static void CreateTable(SqliteConnection dbConnection)
    {
        var sql = """
                  CREATE TABLE IF NOT EXISTS "AzureTranslationEntry" (
                      "TranslateFrom" TEXT NOT NULL,
                      "TranslateTo" TEXT NOT NULL,
                      "TranslateFromLanguage" TEXT NOT NULL,
                      "TranslateToLanguage" TEXT NOT NULL,
                      CONSTRAINT "PK_AzureTranslationEntry" PRIMARY KEY ("TranslateFrom", "TranslateToLanguage")
                  )
                  """;

        using var cmd = dbConnection.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }
}
