/*
 * Distinguishes plain, heading and numbered paragraphs, each tagged with a lowercase Description
 * string.
 */
using System.ComponentModel;
using DocumentFormat.OpenXml;
using Cydevex.Documents.Docx.Converters;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public enum ParagraphKind
{
    [Description("paragraph")]Paragraph,
    [Description("heading")] Heading,
    [Description("numbering")]Numbering,
}
