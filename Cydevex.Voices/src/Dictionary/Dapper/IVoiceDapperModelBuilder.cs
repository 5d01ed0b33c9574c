using Microsoft.Data.Sqlite;

namespace Cydevex.Voices.Dictionary.Dapper;

/// <summary>
/// Dapper用のテーブルモデル作成ヘルパー
/// </summary>
public interface IVoiceDapperModelBuilder
{
    /// <summary>
    /// 初期データの投入
    /// </summary>
    void Initialize(SqliteConnection connection);
}
