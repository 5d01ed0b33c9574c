namespace Cydevex.Documents.PDF;

/// <summary>
/// Represents a PDF page.
/// </summary>
/// <param name="Text">The text content of the page.</param>
/// <param name="PageNumber">The page number (1-based).</param>
public sealed record PdfPage(string Text, int PageNumber);
