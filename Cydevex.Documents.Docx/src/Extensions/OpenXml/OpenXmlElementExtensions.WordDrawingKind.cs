/*
 * Declares, as a nested internal enum of the partial OpenXmlElementExtensions class, the kinds a
 * Word drawing is sorted into: picture, shape, diagram, chart and 3D model, with Unknown as the
 * last member.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Drawing.Diagrams;
using DocumentFormat.OpenXml.Drawing.Pictures;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Converters;
using Color = DocumentFormat.OpenXml.Wordprocessing.Color;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    internal enum WordDrawingKind
    {
        Picture,
        Shape,
        Diagram,
        Chart,
        Model3D,
        Unknown
    }
}
