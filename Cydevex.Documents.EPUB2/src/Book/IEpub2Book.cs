using Cydevex.Documents.EPUB2.Content;
using Cydevex.Documents.NCX;
using Cydevex.Documents.OPF;

namespace Cydevex.Documents.EPUB2.Book;

/// <summary>
/// Defines EPUB publication registered with OPF.
/// </summary>
public interface IEpub2Book
{
    /// <summary>
    /// OPF Document. Reference to an array of <see cref="OpfMetadata"/> data.
    /// </summary>
    OpfDocument OpfDocument { get; }

    /// <summary>
    /// NCX Document.
    /// </summary>
    NcxDocument NcxDocument { get; }

    /// <summary>
    /// Array of unitized contents defined by OPF.
    /// </summary>
    IEpub2ContentDocument[] Contents { get; }
    /// <summary>
    /// Passes through the package's metadata list unchanged, so it reflects whatever the package
    /// document holds.
    /// </summary>
    public IReadOnlyList<OpfMetadata> Metadata => OpfDocument.Metadata;

    /// <summary>
    /// Extraction processing of Ruby tagging entries for all Contents tied to OPF
    /// </summary>
    /// <returns>Collection of Ruby entries</returns>
    public IEnumerable<Epub2Ruby> GetRubies() => Contents.SelectMany(x => x.GetRubies()).Distinct();
}
