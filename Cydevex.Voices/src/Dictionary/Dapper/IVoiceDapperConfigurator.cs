using Microsoft.Data.Sqlite;

namespace Cydevex.Voices.Dictionary.Dapper;

/// <summary>
/// Dapperの設定
/// </summary>
public interface IVoiceDapperConfigurator
{
    /// <summary>
    /// 接続を開く
    /// </summary>
    /// <returns></returns>
    SqliteConnection Open();
}
