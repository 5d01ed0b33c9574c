using System.Text;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JukeDoX4.Tests.OpenXml;

/// <summary>
/// Small Office files made with the OpenXml SDK for the tests.
/// </summary>
internal static class OpenXmlTestFiles
{
    internal const string CoreXml =
        "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">"
        + "<dc:title>題名</dc:title><dc:creator>作者</dc:creator><cp:keywords>鍵</cp:keywords></cp:coreProperties>";

    /// <summary>
    /// Two chapters, each opened by a paragraph with an outline level; the first holds 漢字 with the
    /// ruby かんじ and the paragraph before it a 25% black shading on white. The body ends with its
    /// section properties, as Word writes it.
    /// </summary>
    internal static byte[] CreateDocx()
    {
        var stream = new MemoryStream();
        using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            document.AddMainDocumentPart().Document = new W.Document(new W.Body(
                Heading("第一章"),
                new W.Paragraph(
                    new W.ParagraphProperties(new W.Shading { Val = W.ShadingPatternValues.Percent25, Color = "000000", Fill = "FFFFFF" }),
                    new W.Run(new W.Text("本文です。"))),
                new W.Paragraph(
                    new W.Run(new W.Ruby(
                        new W.RubyProperties(new W.RubyAlign { Val = W.RubyAlignValues.Center }),
                        new W.RubyContent(new W.Run(new W.Text("かんじ"))),
                        new W.RubyBase(new W.Run(new W.Text("漢字"))))),
                    new W.Run(new W.Text("を読む。"))),
                Heading("第二章"),
                new W.Paragraph(new W.Run(new W.Text("二つ目。"))),
                new W.SectionProperties(
                    new W.PageSize { Width = 11906, Height = 16838 },
                    new W.PageMargin { Top = 1985, Right = 1701, Bottom = 1701, Left = 1701, Header = 851, Footer = 992, Gutter = 0 })));
            using var core = new MemoryStream(Encoding.UTF8.GetBytes(CoreXml));
            document.AddCoreFilePropertiesPart().FeedData(core);
        }
        return stream.ToArray();
    }

    /// <summary>
    /// Document defaults (centred, keep with next, centred on the line) under a paragraph with no
    /// properties, a paragraph with 24pt (480 twips) before it, a struck and underlined run, a
    /// struck run with a wavy underline, a paragraph with a bare page break before it, a
    /// paragraph whose outline level 9 marks body text, and a two-cell table with only an inside
    /// vertical border.
    /// </summary>
    internal static byte[] CreateStyledDocx()
    {
        var stream = new MemoryStream();
        using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            var main = document.AddMainDocumentPart();
            main.Document = new W.Document(new W.Body(
                new W.Paragraph(new W.Run(new W.Text("既定"))),
                new W.Paragraph(new W.ParagraphProperties(new W.SpacingBetweenLines { Before = "480" }), new W.Run(new W.Text("段落前"))),
                new W.Paragraph(new W.Run(new W.RunProperties(new W.Strike(), new W.Underline { Val = W.UnderlineValues.Single }), new W.Text("消して下線"))),
                new W.Paragraph(new W.Run(new W.RunProperties(new W.Strike(), new W.Underline { Val = W.UnderlineValues.Wave }), new W.Text("消して波線"))),
                new W.Paragraph(new W.ParagraphProperties(new W.PageBreakBefore()), new W.Run(new W.Text("改ページ"))),
                new W.Paragraph(new W.ParagraphProperties(new W.OutlineLevel { Val = 9 }), new W.Run(new W.Text("本文扱い"))),
                new W.Table(
                    new W.TableProperties(new W.TableBorders(new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 8 })),
                    new W.TableRow(
                        new W.TableCell(Width(), new W.Paragraph(new W.Run(new W.Text("左")))),
                        new W.TableCell(Width(), new W.Paragraph(new W.Run(new W.Text("右")))))),
                new W.SectionProperties(new W.PageSize { Width = 11906, Height = 16838 })));
            main.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles(new W.DocDefaults(
                new W.ParagraphPropertiesDefault(new W.ParagraphPropertiesBaseStyle(
                    new W.KeepNext(),
                    new W.Justification { Val = W.JustificationValues.Center },
                    new W.TextAlignment { Val = W.VerticalTextAlignmentValues.Center }))));
        }
        return stream.ToArray();
    }

    private static W.TableCellProperties Width()
        => new(new W.TableCellWidth { Width = "2000", Type = W.TableWidthUnitValues.Dxa });

    /// <summary>
    /// One slide (id 256) with a title shape (id 2) and a two-paragraph body shape (id 3), and a
    /// notes slide whose body placeholder holds "ノート".
    /// </summary>
    internal static byte[] CreatePptx()
    {
        var stream = new MemoryStream();
        using (var document = PresentationDocument.Create(stream, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
        {
            var presentationPart = document.AddPresentationPart();
            var slidePart = presentationPart.AddNewPart<SlidePart>("rId2");
            slidePart.Slide = new P.Slide(new P.CommonSlideData(ShapeTree(
                Shape(2, null, "タイトル"),
                Shape(3, null, "一行目", "二行目"))));
            slidePart.AddNewPart<NotesSlidePart>().NotesSlide = new P.NotesSlide(new P.CommonSlideData(ShapeTree(
                Shape(3, P.PlaceholderValues.Body, "ノート"))));
            presentationPart.Presentation = new P.Presentation(new P.SlideIdList(new P.SlideId { Id = 256, RelationshipId = "rId2" }));
        }
        return stream.ToArray();
    }

    private static P.ShapeTree ShapeTree(params P.Shape[] shapes)
        => new(new DocumentFormat.OpenXml.OpenXmlElement[]
        {
            new P.NonVisualGroupShapeProperties(
                new P.NonVisualDrawingProperties { Id = 1, Name = "" },
                new P.NonVisualGroupShapeDrawingProperties(),
                new P.ApplicationNonVisualDrawingProperties()),
            new P.GroupShapeProperties(),
        }.Concat(shapes));

    private static P.Shape Shape(uint id, P.PlaceholderValues? placeholder, params string[] paragraphs)
        => new(
            new P.NonVisualShapeProperties(
                new P.NonVisualDrawingProperties { Id = id, Name = $"Shape {id}" },
                new P.NonVisualShapeDrawingProperties(),
                new P.ApplicationNonVisualDrawingProperties(placeholder is { } type ? new P.PlaceholderShape { Type = type } : null!)),
            new P.ShapeProperties(),
            new P.TextBody(new DocumentFormat.OpenXml.OpenXmlElement[] { new A.BodyProperties(), new A.ListStyle() }
                .Concat(paragraphs.Select(x => new A.Paragraph(new A.Run(new A.RunProperties { Language = "ja-JP" }, new A.Text(x)))))));

    private static W.Paragraph Heading(string text)
        => new(new W.ParagraphProperties(new W.OutlineLevel { Val = 0 }), new W.Run(new W.Text(text)));
}
