/*
 * Loads an EPUB 3 book from an open zip archive, parsing in a fixed order: the package document at
 * rootPath, then the navigation document the package names, then each HTML spine item. The
 * navigation and content steps both read the parsed package, so it must come first. One AngleSharp
 * browsing context backs both the XML and HTML parsers, and Dispose releases it along with the
 * archive. Each document is parsed with an absolute URI built from its entry name.
 */
using System.IO.Compression;

using AngleSharp;
using AngleSharp.Html.Parser;
using AngleSharp.Xml.Parser;

using Cydevex.Documents.EPUB3.Content;
using Cydevex.Documents.EPUB3.Navigation;
using Cydevex.Documents.OPF;

namespace Cydevex.Documents.EPUB3.Book;

public sealed record Epub3Book : IEpub3Book
{
	private static readonly Uri baseUri = new("http://example.com");

	private readonly ZipArchive _archive;
	private readonly IConfiguration _config;
	private readonly IBrowsingContext _context;
	private readonly XmlParser _xmlParser;
	private readonly HtmlParser _htmlParser;

	public Epub3Book(ZipArchive zip, string rootPath)
	{
		_archive = zip;
		_config = Configuration.Default.WithXml();
		_context = BrowsingContext.New(_config);
		_xmlParser = new XmlParser(new XmlParserOptions(), _context);
		_htmlParser = new HtmlParser(new HtmlParserOptions(), _context);

		OpfDocument = InitializeOpf(zip, rootPath, _xmlParser);
		NavigationDocument = InitializeNavigation(zip, OpfDocument, _htmlParser);
		// ToArray parses every chapter now, while the archive is open. Each entry stream is
		// disposed right after its parse.
		Contents = InitializeContents(zip, OpfDocument, _xmlParser, _htmlParser).ToArray();
	}

	public void Dispose()
	{
		// The book owns the archive passed in and closes it here.
		_archive.Dispose();
		_context.Dispose();
	}

	public OpfDocument OpfDocument { get; }
	public EpubNavigationDocument NavigationDocument { get; }
	public HtmlEpub3ContentDocument[] Contents { get; }

	private static OpfDocument InitializeOpf(ZipArchive zip, string rootPath, IXmlParser xmlParser)
	{
		var packageEntry = zip.GetEntry(rootPath);
		// A missing package entry throws FileNotFoundException with no message.
		if (packageEntry == null)
			throw new FileNotFoundException();

		// The stream is disposed when Parse returns, so Parse must finish reading it first.
		using var packageStream = packageEntry.Open();
		return Opf.Parse(xmlParser, packageStream, AsUri(packageEntry));
	}

	private static EpubNavigationDocument InitializeNavigation(ZipArchive zip, OpfDocument opf, IHtmlParser htmlParser)
	{
		var navUri = opf.Nav();
		// A package that names no navigation document fails the same way as a missing package.
		if (navUri is null)
			throw new FileNotFoundException();

		string navPath = AsEntryName(navUri);
		var navFile = zip.GetEntry(navPath)!;
		using var navStream = navFile.Open();
		return EpubNavigation.Parse(htmlParser, navStream, AsUri(navFile));
	}

	private static IEnumerable<HtmlEpub3ContentDocument> InitializeContents(ZipArchive zip, OpfDocument opf, IXmlParser xmlParser, IHtmlParser htmlParser)
	{
		foreach (var (_, item) in opf.SpineHref)
		{
			// Spine items whose media type lacks "html" are skipped, so a Contents index need not
			// match the spine position.
			if (!item.MediaType.Contains("html"))
				continue;

			string path = AsEntryName(item.Href);
			var entry = zip.GetEntry(path)!;
			var uri = AsUri(entry);
			using var stream = entry.Open();
			yield return HtmlEpub3ContentDocument.Parse(htmlParser, stream, uri);
		}
	}

	private static Uri AsUri(ZipArchiveEntry entry) => new(baseUri, entry.FullName);

	/// <summary>
	/// Reverses AsUri: LocalPath "/OEBPS/nav.xhtml" becomes "OEBPS/nav.xhtml". LocalPath also
	/// unescapes, so "%20" becomes a space.
	/// </summary>
	private static string AsEntryName(Uri uri) => uri.LocalPath.TrimStart('/');
}
