/*
 * Sets up the SQLite table for HitVoiceEntry rows and tells Dapper and Dapper.FastCrud how to read
 * and write it. The static constructor runs once before the type is first used: it registers the
 * HitVoiceHinshi type handler and the property-to-column mapping. Initialize then creates the
 * table only if it does not yet exist. Column names appear both in the mapping and in the CREATE
 * TABLE text, so they must be kept in step by hand.
 */
using System.Data;
using System.Linq.Expressions;
using Dapper;
using Dapper.FastCrud;
using Dapper.FastCrud.Mappings;
using Microsoft.Data.Sqlite;
using Cydevex.Voices.Dictionary.Dapper;

namespace Cydevex.Voices.HitVoice.Dictionary;

public sealed class HitDapperTableConfigurator : IVoiceDapperModelBuilder
{
    static HitDapperTableConfigurator()
    {
        // Clears any mapping Dapper already holds for HitVoiceHinshi, so the handler added next is
        // the one registered for it.
        SqlMapper.RemoveTypeMap(typeof(HitVoiceHinshi));
        SqlMapper.AddTypeHandler(new HitVoiceHinshiHandler());

        // Word is the primary key, so each word is stored at most once; all option properties map
        // to columns prefixed WordOption_.
        OrmConfiguration.RegisterEntity<HitVoiceEntry>()
            .SetDialect(SqlDialect.SqLite)
            .SetTableName("HitVoiceEntry")
            .SetProperty(x => x.Word, mapping => mapping
                .SetDatabaseColumnName("Word")
                .SetPrimaryKey(true)
            )
            .SetProperty(x => x.Reading, mapping => mapping
                .SetDatabaseColumnName("Reading")
            )
            .SetProperty(x => x.Hinshi, mapping => mapping
                .SetDatabaseColumnName("Hinshi")
            )
            .SetProperty(x => x.FutsuOpt1, mapping => mapping
                .SetDatabaseColumnName("WordOption_FutsuOpt1")
            )
            .SetProperty(x => x.FutsuOpt2, mapping => mapping
                .SetDatabaseColumnName("WordOption_FutsuOpt2")
            )
            .SetProperty(x => x.FutsuOpt3, mapping => mapping
                .SetDatabaseColumnName("WordOption_FutsuOpt3")
            )
            .SetProperty(x => x.KoyuOpt1, mapping => mapping
                .SetDatabaseColumnName("WordOption_KoyuOpt1")
            )
            .SetProperty(x => x.KeiyoOpt1, mapping => mapping
                .SetDatabaseColumnName("WordOption_KeiyoOpt1")
            )
            .SetProperty(x => x.DoshiKaOpt1, mapping => mapping
                .SetDatabaseColumnName("WordOption_DoshiKaOpt1")
            )
            .SetProperty(x => x.DoshiRaOpt1, mapping => mapping
                .SetDatabaseColumnName("WordOption_DoshiRaOpt1")
            );
    }

    /// <summary>
    /// The table is only created when missing, so an existing table with a different shape is left
    /// as it is.
    /// </summary>
    public void Initialize(SqliteConnection dbConnection)
    {
        CreateTable(dbConnection);
    }

    private static void CreateTable(SqliteConnection dbConnection)
    {
        // Every column except Word is NOT NULL, and the integer columns default to 0, so an insert
        // that leaves them out stores 0.
        string executeSql = """
CREATE TABLE IF NOT EXISTS   "HitVoiceEntry" (
    "Word" TEXT NOT NULL CONSTRAINT "PK_HitVoiceEntry" PRIMARY KEY,
    "Reading" TEXT NOT NULL,
    "Hinshi" INTEGER NOT NULL DEFAULT 0,
    "WordOption_FutsuOpt1" INTEGER NOT NULL DEFAULT 0,
    "WordOption_FutsuOpt2" INTEGER NOT NULL DEFAULT 0,
    "WordOption_FutsuOpt3" INTEGER NOT NULL DEFAULT 0,
    "WordOption_KoyuOpt1" INTEGER NOT NULL DEFAULT 0,
    "WordOption_KeiyoOpt1" INTEGER NOT NULL DEFAULT 0,
    "WordOption_DoshiKaOpt1" INTEGER NOT NULL DEFAULT 0,
    "WordOption_DoshiRaOpt1" INTEGER NOT NULL DEFAULT 0
)
""";

        // The connection must already be open, because ExecuteNonQuery does not open it; the
        // command is disposed after its single run.
        using (var command = dbConnection.CreateCommand())
        {
            command.CommandText = executeSql;
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Converts between HitVoiceHinshi and the INTEGER Hinshi column.
    /// </summary>
    public sealed class HitVoiceHinshiHandler : SqlMapper.TypeHandler<HitVoiceHinshi>
    {
        public override void SetValue(IDbDataParameter parameter, HitVoiceHinshi value)
        {
            // The enum is written as its underlying number, so a member whose value is 3 is stored
            // as 3.
            parameter.DbType = DbType.Int32;
            parameter.Value = (int)value;
        }

        /// <summary>
        /// SQLite returns integers as long, so a stored value is accepted as either int or long.
        /// </summary>
        public override HitVoiceHinshi Parse(object value)
        {
            if (value is HitVoiceHinshi hinshi)
            {
                return hinshi;
            }
            else if (value is int intValue)
            {
                return (HitVoiceHinshi)intValue;
            }
            else if (value is long longValue)
            {
                return (HitVoiceHinshi)longValue;
            }
            else
            {
                // Any other input, including null or DBNull, falls back to 普通名詞 instead of
                // throwing.
                return HitVoiceHinshi.普通名詞;
            }
        }
    }
}
