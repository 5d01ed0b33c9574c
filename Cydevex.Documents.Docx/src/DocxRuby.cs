using Cydevex.Documents.DataModel.Ruby;

namespace Cydevex.Documents.Docx;

/// <summary>
/// DocxのRubyを表すクラスです。
/// </summary>
/// <param name="RubyBase">ルビ対象の文字列です。</param>
/// <param name="RubyContent">ルビの文字列です。</param>
public record DocxRuby(string RubyBase, string RubyContent) : IRuby;
