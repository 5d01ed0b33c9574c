namespace Cydevex.Documents.EPUB2.Content;

using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.TreeWalker;

public sealed record XhtmlEpub2ContentDocument : IEpub2ContentDocument
{
    /// <summary>
    /// <see cref="XhtmlEpub2ContentDocument"/> クラスの新しいインスタンスを初期化します
    /// </summary>
    /// <param name="document">読み込まれた HTML ドキュメント</param>
    public XhtmlEpub2ContentDocument(IHtmlDocument document)
    {
        Document = document;
    }

    /// <summary>
    /// 読み込まれた HTML ドキュメント
    /// </summary>
    public IHtmlDocument Document { get; }

    /// <summary>
    /// XHTML パーサでドキュメントを読み込む
    /// </summary>
    /// <param name="parser">AngleSharp の html パーサ</param>
    /// <param name="stream">EPUB2 内部の XML を開いた <see cref="Stream"/> インスタンス</param>
    /// <param name="baseUri">URI のbase</param>
    /// <returns><see cref="XhtmlEpub2ContentDocument"/> の新しいインスタンス</returns>
    public static XhtmlEpub2ContentDocument Parse(IHtmlParser parser, Stream stream, Uri baseUri)
    {
        Configuration.Default.WithXml();
        var doc = parser.ParseDocument(stream);
        // The base URL is set only when the parser returns the concrete Document type, and BaseUri
        // reads it back from there.
        if (doc is Document d) d.BaseUrl = new Url(baseUri.AbsoluteUri);
        return new(doc);
    }

    /// <summary>
    /// このドキュメントの URI を取得する
    /// </summary>
    public Uri BaseUri => new(Document.BaseUri);

    /// <summary>
    /// body 要素と、ID を持つかテキストを直接含む要素を返す
    /// </summary>
    /// <returns><see cref="IElement"/> を返す non-null の <see cref="IEnumerable{T}"/> インスタンス</returns>
    public IEnumerable<IElement> AllContentElements()
    {
        var hDoc = Document.DocumentElement;
        // Throws if the root element has no direct body child.
        var body = hDoc.Children.First(x => x.LocalName == "body");
        yield return body;
        foreach (var e in body.Descendants<IElement>())
        {
            // An element that has an ID and also holds text directly is still yielded only once.
            if (e.Id is not null || e.ChildNodes.Any(x => x is IText)) yield return e;
        }
    }

    /// <summary>
    /// 文章をテキスト要素 ID 単位で切って返す
    /// </summary>
    /// <param name="rubyMode">ルビの処理方法を表す <see cref="Epub2RubyMode"/> の値</param>
    /// <returns><see cref="TextById"/> を返す non-null の <see cref="IEnumerable{T}"/> インスタンス</returns>
    public IEnumerable<TextById> GetTextPerId(Epub2RubyMode rubyMode)
    {
        var hDoc = Document.DocumentElement;
        var body = hDoc.Children.First(x => x.LocalName == "body");
        Epub2ContentWalkerState walker = new(rubyMode);
        Epub2LegacyHtmlContentWalkerAction action = new();
        // The walk fills the state object, so results are read from the walker only after Start
        // returns.
        TreeWalker<INode, Epub2ContentWalkerState, Epub2LegacyHtmlContentWalkerAction>.Start(body, walker, action);
        return walker.GetResult();
    }

    /// <summary>
    /// HTML 文書から <see cref="Epub2Ruby"/> を列挙子で抽出する
    /// </summary>
    /// <returns><see cref="Epub2Ruby"/> を返す non-null の <see cref="IEnumerable{T}"/> インスタンス</returns>
    public IEnumerable<Epub2Ruby> GetRubies()
    {
        var rubys = Document.DocumentElement.QuerySelectorAll("ruby");
        foreach (var ruby in rubys)
        {
            // Base text is all direct text of ruby followed by all text inside rb, whatever their
            // order in the document. Example: <ruby>漢<rt>かん</rt></ruby> gives ("漢", "かん").
            var rbChildNodes = ruby.ChildNodes.OfType<IText>();
            var rb = ruby.Children.Where(x => x.LocalName == "rb").SelectMany(x => x.ChildNodes.OfType<IText>());
            var bases = rbChildNodes.Concat(rb).Select(x => x.Text).JoinString();
            // Only text one level down is read. Text nested inside another element within rb or rt
            // is dropped, and a ruby with no rt gets empty content.
            var rtChildNodes = ruby.Children.Where(x => x.LocalName == "rt").SelectMany(x => x.ChildNodes.OfType<IText>());
            var content = rtChildNodes.Select(x => x.Text).JoinString();
            yield return new(bases, content);
        }
    }
}
