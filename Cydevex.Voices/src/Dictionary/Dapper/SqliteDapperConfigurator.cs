/*
 * Opens SQLite connections for the voice dictionary. Each Open reads the database file path from
 * the current options and creates the file's parent folder if it is missing. It then builds a
 * connection string with that path as the data source and returns the connection already opened,
 * which the caller owns.
 */
using Cydevex.Extensions.IO;
using Cydevex.SourceGenerators.Logging;
using System.Data.Common;
using System.Runtime.Serialization;
using Cydevex.Extensions.Logging;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ZLogger;

namespace Cydevex.Voices.Dictionary.Dapper;

/// <summary>
/// SQLite用
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed partial class SqliteDapperConfigurator : IVoiceDapperConfigurator
{
    private readonly IOptionsMonitor<VoiceDictionarySqLiteOption> _settingManager;

    /// <summary>
    /// Excluded from data contract serialization.
    /// </summary>
    [IgnoreDataMember]
    private readonly ILogger<SqliteDapperConfigurator> _logger = LogManager.CreateLogger<SqliteDapperConfigurator>();

    /// <summary>
    /// DIでオブジェクトを作る
    /// </summary>
    /// <param name="settingManager"></param>
    public SqliteDapperConfigurator(IOptionsMonitor<VoiceDictionarySqLiteOption> settingManager)
    {
        _settingManager = settingManager;                
    }

    /// <summary>
    /// 接続してSqliteConnectionを作る
    /// </summary>
    /// <returns></returns>
    public SqliteConnection Open()
    {
        string file = _settingManager.CurrentValue.SqLiteDatabaseFile.Path;
        var dic = file.AsFilePath().Directory();
        if (!dic.Exists())
        {
            file.AsFilePath().EnsureParentDirectoryExists();
            // Logged only after the folder is created, and skipped when OnDebug returns null.
            _logger.OnDebug()?.ZLogDebugWithPayload((file, CallerInfo.Here()), "辞書フォルダー{0}を作成します。", file);
        }
            
        SqliteConnection connection = new(new SqliteConnectionStringBuilder
        {
            DataSource = _settingManager.CurrentValue.SqLiteDatabaseFile.Path
        }.ConnectionString);            
        // With the provider's default open mode, opening creates the database file at that path
        // when it does not yet exist.
        connection.Open();
        return connection;
    }
}
