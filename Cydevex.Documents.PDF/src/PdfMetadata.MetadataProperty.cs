/*
 * A key/value record carried as one metadata property of a PDF document.
 */
using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.PDF;

public record PdfMetadata(string Key, string Value) : IMetadataProperty;
