using UglyToad.PdfPig.Core;

namespace Cydevex.Documents.PDF;

/// <summary>
/// Represents a PDF bookmark entry.
/// </summary>
/// <param name="Text">The text associated with the bookmark.</param>
/// <param name="Level">The nesting level of the bookmark.</param>
/// <param name="Title">The destination page or title the bookmark points to.</param>
public sealed record PdfBookMark(string Text, int Level, string Title);
