/*
 * Wraps a DTBook XML document parsed with AngleSharp as an EPUB2 content document. Parse reads a
 * stream with the supplied parser and stores the base URL on the result when it is AngleSharp's
 * concrete Document, and BaseUri reads that URL back. GetTextPerId runs a tree walker over the
 * book element, and the walker's state gathers text per id according to the given ruby mode.
 * GetRubies pairs the base text and reading text of every ruby element in the document.
 */
using System.Diagnostics.CodeAnalysis;

using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Xml;
using AngleSharp.Xml.Dom;
using AngleSharp.Xml.Parser;

using Cydevex.Extensions.Linq;
using Cydevex.Extensions.TreeWalker;

namespace Cydevex.Documents.EPUB2.Content;

public sealed record DtBookEpub2ContentDocument : IEpub2ContentDocument
{
    private readonly IXmlDocument _document;
    /// <summary>
    ///     <see cref="DtBookEpub2ContentDocument"/>のコンストラクタ
    /// </summary>
    /// <param name="document">ElementBuilderから生成したXMLドキュメント</param>
    public DtBookEpub2ContentDocument(IXmlDocument document)
    {
        _document = document;
    }

    /// <summary>
    /// 内容を表すドキュメント
    /// </summary>
    public IXmlDocument Document => _document;

    /// <summary>
    ///     DOMアクセスのためのBaseUri
    /// </summary>
    public Uri BaseUri => new(Document.BaseUri);

    /// <summary>
    ///     表示するコンテンツを生成し，返却する
    /// </summary>
    [Obsolete]
    public IEnumerable<IElement> AllContentElements()
    {
        // This throws if the root has no direct child named book. The book element itself is
        // yielded before its filtered descendants.
        IElement book = Document.DocumentElement.Children.First(x => x.LocalName == "book");
        yield return book;

        foreach (IElement item in book.Descendants())
        {
            if (IsContentDomInEPUB2(item)) yield return item;
        }
    }

    /// <summary>
    ///     本文のテキスト部のみ，id属性の所在と中身を抽出する
    /// </summary>
    public IEnumerable<TextById> GetTextPerId(Epub2RubyMode rubyMode)
    {
        // book must be a direct child of the root element, or First throws.
        IElement content = Document.DocumentElement.Children.First(x => x.LocalName == "book");

        // The state carries the ruby mode and accumulates results while the walker visits nodes,
        // so GetResult is only read after Start returns.
        Epub2ContentWalkerState state = new(rubyMode);

        Epub2DtBookContentWalkerAction action = new();
        TreeWalker<INode, Epub2ContentWalkerState, Epub2DtBookContentWalkerAction>.Start(content, state, action);

        return state.GetResult();
    }


    /// <summary>
    ///     ルビを返します
    /// </summary>
    /// <returns>ルビのインスタンス</returns>
    public IEnumerable<Epub2Ruby> GetRubies()
    {
        IHtmlCollection<IElement> rubies = Document.DocumentElement.QuerySelectorAll("ruby");

        foreach (IElement item in rubies)
        {
            // Only direct text nodes of the ruby element count here, so text inside rt or other
            // child elements stays out of the base text.
            IEnumerable<IText> nodes = item.ChildNodes.OfType<IText>();

            IEnumerable<IText> rbChildren = item.Children.Where(x => x.LocalName == "rb")
                .SelectMany(x => x.ChildNodes.OfType<IText>());

            // Direct text comes first and rb text follows, whatever their order in the document.
            string? rubyBaseText = nodes.Concat(rbChildren)
                .Select(x => x.Text)
                .JoinString();

            // The reading is built only from direct text children of rt elements.
            string? rtchildren = item.Children.Where(x => x.LocalName == "rt")
                .SelectMany(x => x.ChildNodes.OfType<IText>())
                .Select(x => x.Text)
                .JoinString();

            yield return new Epub2Ruby(rubyBaseText, rtchildren);
        }
    }

    public static DtBookEpub2ContentDocument Parse(IXmlParser parser, Stream stream, Uri baseUri)
    {
        Configuration.Default.WithXml();

        IXmlDocument result = parser.ParseDocument(stream);

        // Only the concrete Document type gets its BaseUrl set; any other implementation keeps the
        // URL the parser gave it.
        if (result is Document doc)
        {
            doc.BaseUrl = new Url(baseUri.AbsoluteUri);
        }
        return new(result);
    }

    /// <summary>
    ///     idを持つノードまたは、子のノードにテキストを持っていたらtrue
    /// </summary>
    internal static bool IsContentDomInEPUB2(IElement e)
    {
        // Having an id is enough, even when the element holds no text.
        if (e.Id != null)
        {
            return true;
        }

        // Only direct text children count, and a whitespace-only text node also qualifies.
        if (e.ChildNodes.Any(x => x is IText))
        {
            return true;
        }

        return false;
    }
}
