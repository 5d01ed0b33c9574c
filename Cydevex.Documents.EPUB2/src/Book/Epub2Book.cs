/*
 * Opens an EPUB2 book from a zip archive and parses its package file, table of contents and spine
 * content documents once, during construction. One AngleSharp configuration with XML support and
 * one browsing context back both the XML and HTML parsers, which are kept for the book's lifetime.
 * The OPF must be parsed first because the NCX location and the spine both come from it. Zip entry
 * names and document URIs are converted back and forth through a fixed absolute base.
 */
namespace Cydevex.Documents.EPUB2.Book;

using AngleSharp;
using AngleSharp.Html.Parser;
using AngleSharp.Xml.Parser;
using Cydevex.Documents.EPUB2.Content;
using Cydevex.Documents.NCX;
using Cydevex.Documents.OPF;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

/// <summary>
/// EPUB2 BC 書籍データ
/// </summary>
/// <remarks>
/// 生成された XML パーサ等の利用されうるリソースを、書籍アプリケーションの返却までに
/// 複数回構築しないように保持しておく
/// </remarks>
public sealed record Epub2Book : IEpub2Book, IDisposable
{
    /// <summary>
    /// データ展開元の <see cref="ZipArchive"/>
    /// </summary>
    private readonly ZipArchive _archive;

    /// <summary>
    /// XML パース時の設定
    /// </summary>
    private readonly IConfiguration _config;

    /// <summary>
    /// XML パース時のコンテキスト
    /// </summary>
    private readonly IBrowsingContext _context;

    /// <summary>
    /// XML パーサ
    /// </summary>
    private readonly XmlParser _xmlParser;

    /// <summary>
    /// HTML パーサ
    /// </summary>
    private readonly HtmlParser _htmlParser;

    /// <summary>
    /// <see cref="Epub2Book" /> クラスの新しいインスタンスを初期化します
    /// </summary>
    /// <param name="zip">解凍された操作対象の EPUB 文書</param>
    /// <param name="rootPath">EPUB 文書の 'rootfile' タグの 'full-path' 属性で指定されたファイルパス</param>
    /// <exception cref="FileNotFoundException"/>
    public Epub2Book(ZipArchive zip, string rootPath)
    {
        _archive = zip;
        _config = Configuration.Default.WithXml();
        _context = BrowsingContext.New(_config);
        _xmlParser = new(new XmlParserOptions(), _context);
        _htmlParser = new(new HtmlParserOptions(), _context);
        OpfDocument = InitializeOpf(zip, rootPath, _xmlParser);
        NcxDocument = InitializeNcx(zip, OpfDocument, _xmlParser);
        // ToArray runs the lazy iterator now, so every content entry is read during construction
        // rather than again on each later enumeration.
        Contents = InitializeContents(zip, OpfDocument, _xmlParser, _htmlParser).ToArray();
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        _archive.Dispose();
        // The book owns both the archive and the browsing context and releases them together.
        _context.Dispose();
    }

    /// <summary>
    /// Epub2 OPF ファイル
    /// </summary>
    public OpfDocument OpfDocument { get; }

    /// <summary>
    /// Epub2 NCX 目次
    /// </summary>
    public NcxDocument NcxDocument { get; }

    /// <summary>
    /// Epub2 書籍データコンテンツ
    /// </summary>
    public IEpub2ContentDocument[] Contents { get; }

    private static OpfDocument InitializeOpf(ZipArchive zip, string rootPath, XmlParser xmlParser)
    {
        // A missing root file throws FileNotFoundException.
        var e = zip.GetEntry(rootPath) ?? throw new FileNotFoundException();
        using var s = e.Open();
        return Opf.Parse(xmlParser, s, AsUri(e));
    }

    private static NcxDocument InitializeNcx(ZipArchive zip, OpfDocument opf, XmlParser xmlParser)
    {
        // An OPF without an NCX reference also throws FileNotFoundException.
        var uri = opf.Ncx() ?? throw new FileNotFoundException();
        // Zip entry names carry no leading slash, so the one from the URI path is trimmed.
        var path = uri.LocalPath.TrimStart('/');
        var e = zip.GetEntry(path);
        using var s = e.Open();
        return Ncx.Parse(xmlParser, s, AsUri(e));
    }

    private static IEnumerable<IEpub2ContentDocument> InitializeContents(
        ZipArchive zip, OpfDocument opf, XmlParser xmlParser, HtmlParser htmlParser)
    {
        foreach (var (_, item) in opf.SpineHref)
        {
            // "application/xhtml+xml" contains both "html" and "xml", so testing html first sends
            // XHTML to the HTML parser; media types containing neither are skipped.
            if (item.MediaType.Contains("html"))
            {
                var path = AsEntryName(item.Href);
                var e = zip.GetEntry(path);
                var uri = AsUri(e);
                using var s = e.Open();
                yield return XhtmlEpub2ContentDocument.Parse(htmlParser, s, uri);
                // Without continue, an XHTML item would also match the xml branch and be yielded
                // twice.
                continue;
            }
            if (item.MediaType.Contains("xml"))
            {
                var path = AsEntryName(item.Href);
                var e = zip.GetEntry(path);
                var uri = AsUri(e);
                using var s = e.Open();
                yield return DtBookEpub2ContentDocument.Parse(xmlParser, s, uri);
            }
        }
    }

    private static readonly Uri baseUri = new("http://example.com");

    private static Uri AsUri(ZipArchiveEntry entry)
        => new(baseUri, entry.FullName);

    private static string AsEntryName(Uri uri)
        => uri.LocalPath.TrimStart('/');
}
