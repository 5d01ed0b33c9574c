/*
 * Reads EPUB content from a zip archive and eagerly builds a book for each entry that
 * Epub.DetectVersion reports as version 2. One AngleSharp browsing context with XML support backs
 * both parsers, and these parsers and the archive are handed to every book. Dispose releases the
 * archive and the context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;

using AngleSharp;
using AngleSharp.Html.Parser;
using AngleSharp.Xml.Parser;

using Cydevex.Documents.EPUB;
using Cydevex.Documents.EPUB2.Book;
using System.Linq;

namespace Cydevex.Documents.EPUB2.Package;

public sealed record ZippedEpub2Package : IEpub2Package
{
    private static readonly Uri baseUri = new Uri("http://example.com");

    private readonly ZipArchive _archive;
    private readonly IConfiguration _config;
    private readonly IBrowsingContext _context;
    private readonly XmlParser _xmlParser;
    private readonly HtmlParser _htmlParser;

    public ZippedEpub2Package(ZipArchive zipArchive)
    {
        _archive = zipArchive;
        _config = Configuration.Default.WithXml();
        _context = BrowsingContext.New(_config);
        _xmlParser = new XmlParser(default, _context);
        _htmlParser = new HtmlParser(default, _context);

        // ToArray runs the iterator at once, so every book is built during construction.
        this.Books = InitializeBooks(zipArchive, _xmlParser, _htmlParser).ToArray(); // 早めに実態化させたいのでToArrayで良い(後で使うので)
    }

    public void Dispose() {
        this._archive.Dispose();
        this._context.Dispose();
    }

    public IEpub2Book[] Books { get; }

    private static IEnumerable<IEpub2Book> InitializeBooks(ZipArchive zip, XmlParser xmlParser, HtmlParser htmlParser) {
        var entries = Epub.DetectVersion(zip).ToArray();
        foreach (var entry in entries) {
            // Entries of other versions are skipped, so Books may be empty.
            if (entry.Version != EpubVer.Ver2) continue;

            yield return new ZippedEpub2Book(zip, entry, xmlParser, htmlParser);
        }
    }

    private static Uri AsUri(ZipArchiveEntry entry) => new Uri(baseUri, entry.FullName);
    /// <summary>
    /// For entry "OEBPS/a.xhtml", LocalPath returns "/OEBPS/a.xhtml". Trimming the slash restores
    /// the entry name that AsUri started from.
    /// </summary>
    private static string AsEntryName(Uri uri) => uri.LocalPath.TrimStart('/');

}
