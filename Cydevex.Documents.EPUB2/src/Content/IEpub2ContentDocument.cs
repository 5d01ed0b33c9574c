/*
 * Shared contract for EPUB 2 content documents, whether XHTML or DTBook, exposing their elements,
 * text and rubies.
 */
using AngleSharp.Dom;

namespace Cydevex.Documents.EPUB2.Content;

public interface IEpub2ContentDocument
{
    public Uri BaseUri { get; }

    IEnumerable<IElement> AllContentElements();

    IEnumerable<TextById> GetTextPerId(Epub2RubyMode rubyMode);

    IEnumerable<Epub2Ruby> GetRubies();
}
