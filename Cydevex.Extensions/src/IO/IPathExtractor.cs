namespace Cydevex.Extensions.IO;

/// <summary>
/// パスから要素を抽出するインターフェイス
/// </summary>
public interface IPathExtractor
{
    /// <summary>
    /// パスの要素を抽出します
    /// </summary>
    /// <param name="path">パス</param>
    /// <returns>順序付き要素コレクション</returns>
    IEnumerable<string> Extract(string path);
    
    /// <summary>
    /// リンクパスかどうかを判定します
    /// </summary>
    /// <param name="path">パス</param>
    /// <returns>リンクパスの判定</returns>
    bool IsLink(string path);
}
