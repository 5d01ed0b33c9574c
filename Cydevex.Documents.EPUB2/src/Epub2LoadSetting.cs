using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;

using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using AngleSharp.Io;
using AngleSharp.Xml.Parser;

namespace Cydevex.Documents.EPUB2;

/// <summary>
/// Loading options.
/// </summary>
public sealed record Epub2LoadSetting
{
    /// <summary>
    ///     Ruby(ルビ)の読み込み方法を設定するのに利用されます。
    /// </summary>
    public Epub2RubyMode Ruby { get; init; }
}
