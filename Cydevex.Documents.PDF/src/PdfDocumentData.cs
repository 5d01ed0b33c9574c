using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.PDF;

/// <summary>
/// Represents the parsed data extracted from PDF.
/// </summary>
/// <param name="Words">The individual words extracted with positions.</param>
/// <param name="Pages">The page-level content and metadata.</param>
/// <param name="BookMarks">The bookmark (outline) entries.</param>
/// <param name="Metadata">The document-level metadata entries.</param>
public sealed record PdfDocumentData(
    IReadOnlyList<PdfWord> Words,
    IReadOnlyList<PdfPage> Pages,
    IReadOnlyList<PdfBookMark> BookMarks,
    IReadOnlyList<IMetadata> Metadata
);
