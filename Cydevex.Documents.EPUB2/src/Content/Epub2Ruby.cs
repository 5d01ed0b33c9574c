namespace Cydevex.Documents.EPUB2.Content;

using Cydevex.Documents.DataModel.Ruby;

/// <summary>
/// 構造化されていない文章からルビを抜き出すための中間データ構造
/// </summary>
/// <param name="RubyBase">ルビが振られる親文字列</param>
/// <param name="RubyContent">ルビ文字列のコンテンツ</param>
public sealed record Epub2Ruby(
    string RubyBase,
    string RubyContent) : IRuby;
