/*
 * Opens connections to the SQLite dictionary database at the path in the current
 * AzureTranslatorSetting. It first creates the database's parent folder when that folder is
 * missing.
 */
using System.Runtime.Serialization;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Settings;
using ZLogger;

namespace Cydevex.Translators.Azure.Dictionary.Dapper;

[Logging("StaticLogger")]
public sealed partial class TranslationDbConnectionProvider : ITranslationDbConnectionProvider
{
    /// <summary>
    /// CurrentValue is read on each Open call rather than kept, so a changed dictionary path takes
    /// effect for connections opened afterwards.
    /// </summary>
    private readonly IOptionsOwner<AzureTranslatorSetting> _settingManager;

    [IgnoreDataMember]
    private readonly ILogger<TranslationDbConnectionProvider> _logger = LogManager.CreateLogger<TranslationDbConnectionProvider>();


    public TranslationDbConnectionProvider(IOptionsOwner<AzureTranslatorSetting> settingManager)
    {
        _settingManager = settingManager;
    }

    /// <summary>
    /// Returns an already opened connection, which the caller owns and must dispose.
    /// </summary>
    public SqliteConnection Open()
    {
        var path = _settingManager.CurrentValue.Dictionary.Path;
        // SQLite creates a missing database file but not a missing folder, so the parent directory
        // is made first.
        var directory = path.AsFilePath().Directory();
        // The folder is created only when it is absent. This keeps a missing folder from making
        // Open fail.
        if (!directory.Exists())
        {
            path.AsFilePath().EnsureParentDirectoryExists();
            _logger.OnDebug()?.ZLogDebugWithPayload(CallerInfo.Here(), path, $"辞書フォルダー{path}を作成します。");
        }

        // Only DataSource is set, so the other options keep their builder defaults. The default
        // Mode is ReadWriteCreate, which lets Open create a missing database file.
        var connectionStringBuilder = new SqliteConnectionStringBuilder
        {
            DataSource = _settingManager.CurrentValue.Dictionary.Path,
        };
        var connection = new SqliteConnection(connectionStringBuilder.ConnectionString);
        connection.Open();
        return connection;
    }
}
