namespace Cydevex.Documents.DataModel.Ruby;

/// <summary>
/// 対象の文字列と内容だけを持つルビです。
/// </summary>
public sealed record SimpleRuby(string RubyBase, string RubyContent) : IRuby;
