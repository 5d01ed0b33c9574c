/*
 * Describes an EPUB 3 book as package, navigation and content documents, with metadata read
 * through the package.
 */
using Cydevex.Documents.EPUB3.Content;
using Cydevex.Documents.EPUB3.Navigation;
using Cydevex.Documents.OPF;

namespace Cydevex.Documents.EPUB3.Book;

public interface IEpub3Book
{
    OpfDocument OpfDocument { get; }
    EpubNavigationDocument NavigationDocument { get; }
    HtmlEpub3ContentDocument[] Contents { get; }

    IReadOnlyList<OpfMetadata> Metadata => OpfDocument.Metadata;

    /// <summary>
    /// Gathers rubies from all content documents and drops duplicates by Epub3Ruby's default
    /// equality.
    /// </summary>
    public IEnumerable<Epub3Ruby> GetRubies() =>
        Contents.SelectMany(x => x.GetRubies()).Distinct();
}
