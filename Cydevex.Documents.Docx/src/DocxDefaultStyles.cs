/*
 * Builds a fixed list of Word style definitions that can seed a document's styles part. One base
 * run format is built once: Calibri for ASCII text, black, and size 20 half-points, which is 10
 * pt. Each yielded style gets a deep clone of that format, and some styles add paragraph, table or
 * replacement run settings on top. The method is an iterator, so styles are created lazily and
 * every new enumeration builds fresh element instances.
 */
using System.Collections.Generic;

namespace Cydevex.Documents.Docx;

public static partial class DocxDefaultStyles
{
    /// <summary>
    /// Yields ten styles in a fixed order, so callers appending them to a Styles element receive
    /// them in exactly this sequence.
    /// </summary>
    public static IEnumerable<DocumentFormat.OpenXml.Wordprocessing.Style> DefaultStyles()
    {
        // Serves only as a template and is never yielded itself; OOXML font sizes are in
        // half-points, so "20" means 10 pt.
        var style = new DocumentFormat.OpenXml.Wordprocessing.StyleRunProperties
        {
            RunFonts = new DocumentFormat.OpenXml.Wordprocessing.RunFonts
            {
                Ascii = "Calibri",
            },
            Color = new DocumentFormat.OpenXml.Wordprocessing.Color { Val = "000000", },
            FontSize = new DocumentFormat.OpenXml.Wordprocessing.FontSize { Val = "20", },
        };

        // CloneNode(true) is needed for each style because an Open XML element can have only one
        // parent, and handing the same instance to a second Style constructor would throw when it
        // is appended.
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Paragraph,
            StyleId = "Normal",
            Default = true,
        };
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Table,
            StyleId = "a1",
            Default = true,
        };
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Character,
            StyleId = "a2",
            Default = true,
        };
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Numbering,
            StyleId = "a3",
            Default = true,
        };

        // The left indent is in twentieths of a point: 720 / 20 = 36 pt, half an inch.
        // ContextualSpacing suppresses spacing between adjacent paragraphs of this same style.
        // This style is marked custom, not default.
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Paragraph,
            StyleId = "ListParagraph",
            CustomStyle = true,
            StyleParagraphProperties = new DocumentFormat.OpenXml.Wordprocessing.StyleParagraphProperties
            {
                Indentation = new DocumentFormat.OpenXml.Wordprocessing.Indentation { Left = "720", },
                ContextualSpacing = new DocumentFormat.OpenXml.Wordprocessing.ContextualSpacing(),
            },
        };

        // After = 140 twentieths gives 7 pt below each paragraph. With the Auto rule, Line counts
        // 240ths of a line, so 276 / 240 = 1.15 line spacing.
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Paragraph,
            StyleId = "affd",
            Default = true,
            StyleParagraphProperties = new DocumentFormat.OpenXml.Wordprocessing.StyleParagraphProperties
            {
                SpacingBetweenLines = new DocumentFormat.OpenXml.Wordprocessing.SpacingBetweenLines { After = "140", Line = "276", LineRule = DocumentFormat.OpenXml.Wordprocessing.LineSpacingRuleValues.Auto },
            },
        };
        // Widths are in dxa (twentieths of a point), so the table has zero indent and 115 / 20 =
        // 5.75 pt left and right cell padding.
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Table,
            StyleId = "afff5",
            Default = true,
            StyleTableProperties = new DocumentFormat.OpenXml.Wordprocessing.StyleTableProperties
            {
                TableIndentation = new DocumentFormat.OpenXml.Wordprocessing.TableIndentation { Width = 0, Type = DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues.Dxa, },
                TableCellMarginDefault = new DocumentFormat.OpenXml.Wordprocessing.TableCellMarginDefault
                {
                    TableCellLeftMargin = new DocumentFormat.OpenXml.Wordprocessing.TableCellLeftMargin { Width = 115, Type = DocumentFormat.OpenXml.Wordprocessing.TableWidthValues.Dxa, },
                    TableCellRightMargin = new DocumentFormat.OpenXml.Wordprocessing.TableCellRightMargin { Width = 115, Type = DocumentFormat.OpenXml.Wordprocessing.TableWidthValues.Dxa, },
                },
            },
        };
        // Assigning StyleRunProperties here replaces the cloned base run properties instead of
        // merging with them. This style therefore has no Calibri or black color, only an empty
        // font element and 10 pt for regular and complex-script text.
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Table,
            StyleId = "afffe",
            Default = true,
            StyleRunProperties = new DocumentFormat.OpenXml.Wordprocessing.StyleRunProperties
            {
                RunFonts = new DocumentFormat.OpenXml.Wordprocessing.RunFonts(),
                FontSize = new DocumentFormat.OpenXml.Wordprocessing.FontSize { Val = "20", },
                FontSizeComplexScript = new DocumentFormat.OpenXml.Wordprocessing.FontSizeComplexScript { Val = "20", },
            },
        };
        // This style and the next carry the unchanged base run format under further IDs for the
        // character and numbering types.
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Character,
            StyleId = "affff",
            Default = true,
        };
        yield return new DocumentFormat.OpenXml.Wordprocessing.Style(style.CloneNode(true))
        {
            Type = DocumentFormat.OpenXml.Wordprocessing.StyleValues.Numbering,
            StyleId = "affff0",
            Default = true,
        };
    }
}
