namespace Cydevex.Documents.EPUB2.Content;

/// <summary>
/// EPUB2 の要素 ID ごとの文章を表すレコード
/// </summary>
/// <param name="Id">テキスト要素の ID</param>
/// <param name="Text">ID に対応するテキスト</param>
public sealed record TextById(string Id, string Text);
