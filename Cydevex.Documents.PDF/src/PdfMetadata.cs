using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.PDF;

/// <summary>
/// Represents a metadata entry extracted from a PDF document.
/// </summary>
/// <param name="Name">The name of the metadata field (e.g., "Title", "Author", "CreationDate").</param>
public sealed record PdfMetadata(string Name, string Value) : IMetadata;
