using Microsoft.Data.Sqlite;

namespace Cydevex.Translators.Azure.Dictionary.Dapper;

/// <summary>
/// 翻訳辞書データベースへの接続を提供
/// </summary>
public interface ITranslationDbConnectionProvider
{
    /// <summary>
    /// 接続を開く
    /// </summary>
    SqliteConnection Open();
}
