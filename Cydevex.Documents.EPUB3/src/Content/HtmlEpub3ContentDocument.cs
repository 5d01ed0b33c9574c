/*
 * Wraps a parsed AngleSharp HTML document from an EPUB and reads its body elements, text per id
 * and ruby annotations. Parse builds an instance from a stream and sets the given base URI on the
 * document. Each query method searches the tree again on every call.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;

using Cydevex.Extensions.Linq;
using Cydevex.Extensions.TreeWalker;

namespace Cydevex.Documents.EPUB3.Content;

public sealed record HtmlEpub3ContentDocument
{
	private readonly IHtmlDocument _document;

	public HtmlEpub3ContentDocument(IHtmlDocument document)
	{
		_document = document;
	}

	public IHtmlDocument Document => _document;

	public Uri BaseUri => new(_document.BaseUri);

	public IEnumerable<IElement> AllContentElements()
	{
		// First throws if the root has no direct body child; the body is always yielded, whatever
		// IsContent would say.
		var book = _document.DocumentElement.Children.First(x => x.LocalName == "body");
		yield return book;
		foreach (IElement e in book.Descendants<IElement>())
		{
			if (IsContent(e))
				yield return e;
		}
	}

	public IEnumerable<TextById> GetTextPerId(Epub3RubyMode rubyMode)
	{
		var body = _document.DocumentElement.Children.First(x => x.LocalName == "body");

		Epub3Html5ContentWalkerState state = new(rubyMode);
		Epub3Html5ContentWalkerAction action = new();
		// The walker fills state during this call, so GetResult must run after it.
		TreeWalker<INode, Epub3Html5ContentWalkerState, Epub3Html5ContentWalkerAction>.Start(body, state, action);
		return state.GetResult();
	}

	public IEnumerable<Epub3Ruby> GetRubies()
	{
		var rubies = _document.DocumentElement.QuerySelectorAll("ruby");
		foreach (var ruby in rubies)
		{
			// Direct ruby text comes before rb text, not interleaved:
			// <ruby>A<rb>B</rb><rt>x</rt></ruby> yields ("AB", "x").
			var textBefore = ruby.ChildNodes.OfType<IText>();
			var textInRb = ruby.Children.Where(x => x.LocalName == "rb").SelectMany(x => x.ChildNodes.OfType<IText>());
			string baseText = textBefore.Concat(textInRb).Select(x => x.Text).JoinString();

			var textInRt = ruby.Children.Where(x => x.LocalName == "rt").SelectMany(x => x.ChildNodes.OfType<IText>());
			string text = textInRt.Select(x => x.Text).JoinString();

			yield return new(baseText, text);
		}
	}

	public static HtmlEpub3ContentDocument Parse(IHtmlParser parser, Stream stream, Uri baseUri)
	{
		IHtmlDocument doc = parser.ParseDocument(stream);
		// Only the concrete Document type gets the base URL.
		if (doc is Document htmlDoc) htmlDoc.BaseUrl = new(baseUri.AbsoluteUri);
		return new(doc);
	}

	internal static bool IsContent(IElement e)
	{
		if (e.Id != null)
			return true;

		// Whitespace-only text children also count.
		if (e.ChildNodes.Any(x => x is IText))
			return true;

		return false;
	}
}
