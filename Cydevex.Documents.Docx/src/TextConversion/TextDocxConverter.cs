/*
 * Turns an Open XML word-processing element tree into plain text held by TextConversionState.
 * OnEnter dispatches on element type in three ways: text-bearing leaves append characters,
 * containers pass a filtered set of their children to state.Stack, and property or layout elements
 * are dropped together with their subtrees. OnLeave handles the closing side of an element, and
 * only paragraphs act there. Drawings contribute picture descriptions or text-box content only
 * when PrintDrawing is on. Field characters and field codes are reported to the state rather than
 * written as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Extensions;
using Cydevex.Documents.Docx.Extensions.OpenXml;
using Cydevex.Documents.Docx.Infrastructure;
using Cydevex.Extensions.Functional;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.Docx.TextConversion;

public class TextDocxConverter : DocxConverterBase<TextConversionState>
{
    protected override void OnEnter(
        OpenXmlElement target,
        TextConversionState state)
    {
        // Each case either appends text, hands a filtered child list to state.Stack, or breaks
        // without pushing anything; a case that pushes nothing keeps the element's whole subtree
        // out of the output.
        switch (target)
        {
            case Body x:
                OnEnterBody(x, state);

                break;
            case AlternateContent x:
                OnEnterAlternateContent(x, state);

                break;
            case AlternateContentChoice x:
                OnEnterAlternateContentChoice(x, state);

                break;
            // Fallback content produces no text, since OnEnterAlternateContent pushes only Choice
            // children and this case pushes nothing if a Fallback is reached anyway.
            case AlternateContentFallback _:
                break;
            case Paragraph x:
                OnEnterParagraph(x, state);

                break;
            // Property elements carry formatting only, so breaking here without a push keeps their
            // subtrees out of the text.
            case ParagraphProperties _:
                break;
            case Run x:
                OnEnterRun(x, state);

                break;
            case RunProperties _:
                break;
            case Hyperlink x:
                OnEnterHyperlink(x, state);

                break;
            case Break x:
                OnEnterBreak(x, state);

                break;
            case CarriageReturn x:
                OnEnterCarriageReturn(x, state);

                break;
            case NoBreakHyphen x:
                OnEnterNoBreakHyphen(x, state);

                break;
            // Page numbers and positional tabs yield no text in this conversion.
            case PageNumber _:
            case PositionalTab _:
                break;
            case Ruby x:
                OnEnterRuby(x, state);

                break;
            case RubyBase x:
                OnEnterRubyBase(x, state);

                break;
            case RubyContent x:
                OnEnterRubyContent(x, state);

                break;
            case SoftHyphen x:
                OnEnterSoftHyphen(x, state);

                break;
            case SymbolChar x:
                OnEnterSymbolChar(x, state);

                break;
            case TabChar x:
                OnEnterTabChar(x, state);

                break;
            case Text x:
                OnEnterText(x, state);

                break;
            case Drawing x:
                OnEnterDrawing(x, state);

                break;
            // Date-part elements also produce nothing, so their placeholders come out empty.
            case YearLong _:
            case YearShort _:
            case DayLong _:
            case DayShort _:
                break;
            case Table x:
                OnEnterTable(x, state);

                break;
            case TableProperties _:
            case TableGrid _:
                break;
            case TableRow x:
                OnEnterTableRow(x, state);

                break;
            case TableCell x:
                OnEnterTableCell(x, state);

                break;
            case SimpleField x:
                OnEnterSimpleField(x, state);

                break;
            case FieldChar x:
                OnEnterFieldChar(x, state);

                break;
            case FieldCode x:
                OnEnterFieldCode(x, state);

                break;
            // Any unlisted element, such as a content control, is passed through: all its children
            // are pushed, so text nested inside it still comes out.
            default:
                state.Stack.PushElementChildren(target.Elements());

                break;
        }
    }

    protected override void OnLeave(
        OpenXmlElement target,
        TextConversionState state)
    {
        // Only paragraphs do work on leave; the other listed handlers are empty, and unlisted
        // types have no leave step at all.
        switch (target)
        {
            case Paragraph x:
                OnLeaveParagraph(x, state);

                break;
            case Run x:
                OnLeaveRun(x, state);

                break;
            case Hyperlink x:
                OnLeaveHyperlink(x, state);

                break;
            case Ruby x:
                OnLeaveRuby(x, state);

                break;
            case Drawing x:
                OnLeaveDrawing(x, state);

                break;
            case Table x:
                OnLeaveTable(x, state);

                break;
            case TableRow x:
                OnLeaveTableRow(x, state);

                break;
            case TableCell x:
                OnLeaveTableCell(x, state);

                break;
        }
    }

    public void OnEnterAlternateContent(
        AlternateContent e,
        TextConversionState state)
    {
        // Every Choice child is pushed, so a block with several choices emits the text of each
        // one, while Fallback children are dropped.
        state.Stack.PushElementChildren(e.Elements().Where(x => x is AlternateContentChoice));
    }

    public void OnEnterAlternateContentChoice(
        AlternateContentChoice e,
        TextConversionState state)
    {
        state.Stack.PushElementChildren(e.Elements());
    }

    public void OnEnterBody(
        Body e,
        TextConversionState state)
    {
        static bool IsTarget(OpenXmlElement openXmlElement) => openXmlElement switch
        {
            Paragraph => true,
            Table => true,
            _ => false,
        };

        // The search result is filtered again with the same predicate, so only Paragraph and Table
        // elements are pushed whatever else the search yields; other body children, such as
        // section properties, are never visited.
        state.Stack.PushElementChildren(
            e.DepthFirstSearch(IsTarget).Where(IsTarget));
    }

    public void OnEnterBreak(
        Break e,
        TextConversionState state)
    {
        // Breaks of any type become one platform newline, because the break type is not read.
        var text = Environment.NewLine;

        state.AppendText(text);
    }

    public void OnEnterCarriageReturn(
        CarriageReturn e,
        TextConversionState state)
    {
        var text = Environment.NewLine;

        state.AppendText(text);
    }

    public void OnEnterDrawing(
        Drawing e,
        TextConversionState state)
    {
        if (state.PrintDrawing == false)
        {
            return;
        }

        // A drawing with neither an inline nor an anchored placement produces nothing.
        var position = e.Position();

        if (position == null)
        {
            return;
        }

        // Both placements reduce to their Graphic: the inline one reads the property directly, and
        // the anchor one goes through an extension.
        var graphic = position.Switch(
            inline => inline.Graphic,
            anchor => anchor.Graphic());

        if (graphic?.GraphicData == null)
        {
            return;
        }

        // Child resolves the graphic data to either a picture or a word-processing shape, and a
        // null child means no text.
        var child = graphic.GraphicData.Child();

        if (child == null)
        {
            return;
        }

        child.Switch(
            picture => Image(picture, state),
            shape => Svg(shape, state));
    }

    public void OnEnterHyperlink(
        Hyperlink e,
        TextConversionState state)
    {
        state.Stack.PushElementChildren(e.Elements());
    }

    public void OnEnterNoBreakHyphen(
        NoBreakHyphen e,
        TextConversionState state)
    {
        // The no-break hyphen element is written as a single hyphen-like character, so the visible
        // dash survives in the plain text.
        var text = "‑";

        state.AppendText(text);
    }

    public void OnEnterParagraph(
        Paragraph e,
        TextConversionState state)
    {
        // Numbering text from the resolved list level is appended before the children are pushed,
        // so a list label precedes the paragraph's runs; a paragraph without numbering leaves text
        // null and adds nothing.
        var text = e.ResolveNumberingProperties().Level().GetNumberingText();

        if (text != null)
        {
            state.AppendText(text);
        }

        // ParagraphProperties is filtered out here and is also ignored in OnEnter, so paragraph
        // formatting never yields text.
        state.Stack.PushElementChildren(
            e.Elements().Where(x => x is not ParagraphProperties));
    }

    public void OnEnterRuby(
        Ruby e,
        TextConversionState state)
    {
        state.Stack.PushElementChildren(e.Elements());
    }

    public void OnEnterRubyBase(
        RubyBase e,
        TextConversionState state)
    {
        state.Stack.PushElementChildren(e.Elements());
    }

    public void OnEnterRubyContent(
        RubyContent e,
        TextConversionState state)
    {
        state.Stack.PushElementChildren(e.Elements());
    }

    public void OnEnterRun(
        Run e,
        TextConversionState state)
    {
        // RunProperties is excluded in the same way, so only the run's content elements are
        // visited.
        state.Stack.PushElementChildren(
            e.Elements().Where(x => x is not RunProperties));
    }

    public void OnEnterSoftHyphen(
        SoftHyphen e,
        TextConversionState state)
    {
        // U+00AD is the soft hyphen; it stays in the text as a marker for an optional break point.
        var text = "\u00AD";

        state.AppendText(text);
    }

    public void OnEnterSymbolChar(
        SymbolChar e,
        TextConversionState state)
    {
        var text = e.Char();

        // A null or whitespace result from Char is dropped, so a symbol that resolves to nothing
        // leaves no blank behind.
        if (text != null
         && text.IsNotNullOrWhiteSpace())
        {
            state.AppendText(text);
        }
    }

    public void OnEnterTabChar(
        TabChar e,
        TextConversionState state)
    {
        var text = "\t";

        state.AppendText(text);
    }

    public void OnEnterTable(
        Table e,
        TextConversionState state)
    {
        // Only rows are pushed. No cell or row separators are written, so cell text is divided
        // only by the paragraph breaks of the paragraphs inside the cells.
        state.Stack.PushElementChildren(
            e.Elements().Where(x => x is TableRow));
    }

    public void OnEnterTableCell(
        TableCell e,
        TextConversionState state)
    {
        // All cell children are pushed, including nested tables; cell properties are unlisted and
        // fall to the default case, which pushes their children too.
        state.Stack.PushElementChildren(
            e.Elements());
    }

    public void OnEnterSimpleField(
        SimpleField e,
        TextConversionState state)
    {
        // A simple field is passed through, so its child runs are written like normal text and its
        // instruction is not recorded.
        state.Stack.PushElementChildren(
            e.Elements());
    }

    public void OnEnterFieldChar(
        FieldChar e,
        TextConversionState state)
    {
        // FieldCharType is optional, so the state is updated only when the attribute is present,
        // and the children are pushed either way.
        if (e.FieldCharType is { HasValue: true })
        {
            state.SetState(e.FieldCharType.Value);
        }

        state.Stack.PushElementChildren(
            e.Elements());
    }

    public void OnEnterFieldCode(
        FieldCode e,
        TextConversionState state)
    {
        // The instruction text goes to the state before the children are pushed; this method does
        // not append it to the output.
        state.AddField(e.Text);
        state.Stack.PushElementChildren(e.Elements());
    }

    public void OnEnterTableRow(
        TableRow e,
        TextConversionState state)
    {
        // Only cells are pushed, so row properties are skipped.
        state.Stack.PushElementChildren(
            e.Elements().Where(x => x is TableCell));
    }

    public void OnEnterText(
        Text e,
        TextConversionState state)
    {
        var text = e.Text;

        // Nothing is inserted between text elements, so adjacent runs join directly, for example
        // "Hel" and "lo" give "Hello".
        state.AppendText(text);
    }

    public void OnLeaveDrawing(
        Drawing e,
        TextConversionState state)
    {
    }

    public void OnLeaveHyperlink(
        Hyperlink e,
        TextConversionState state)
    {
    }

    public void OnLeaveParagraph(
        Paragraph e,
        TextConversionState state)
    {
        // A literal CRLF ends each paragraph when PrintParagraphBreak is set, regardless of the
        // Environment.NewLine value that explicit breaks use.
        if (state.PrintParagraphBreak)
        {
            state.AppendText("\r\n");
        }
    }

    public void OnLeaveRuby(
        Ruby e,
        TextConversionState state)
    {
    }

    public void OnLeaveRun(
        Run e,
        TextConversionState state)
    {
    }

    public void OnLeaveTable(
        Table e,
        TextConversionState state)
    {
    }

    public void OnLeaveTableCell(
        TableCell e,
        TextConversionState state)
    {
    }

    public void OnLeaveTableRow(
        TableRow e,
        TextConversionState state)
    {
    }

    private static void Image(
        DocumentFormat.OpenXml.Drawing.Pictures.Picture picture,
        TextConversionState state)
    {
        if (state.PrintDrawing == false)
        {
            return;
        }

        // The description comes from the picture's non-visual drawing properties, and a null
        // description adds nothing.
        var nonVisualDrawingProperties = picture.NonVisualPictureProperties?.NonVisualDrawingProperties;
        var description = nonVisualDrawingProperties.Description();

        if (description != null)
        {
            state.AppendText(description);
        }
    }

    private static void Svg(
        DocumentFormat.OpenXml.Office2010.Word.DrawingShape.WordprocessingShape shape,
        TextConversionState state)
    {
        // Text-box content may hold paragraphs, tables and content-control blocks, and children of
        // any other type are not pushed.
        static bool IsTarget(OpenXmlElement openXmlElement) => openXmlElement switch
        {
            Paragraph => true,
            Table => true,
            SdtBlock => true,
            _ => false,
        };

        if (state.PrintDrawing == false)
        {
            return;
        }

        // A shape without shape properties is skipped even if it has a text box.
        var shapeProperties = shape.ShapeProperties();

        if (shapeProperties == null)
        {
            return;
        }

        var textBoxContent = shape.TextBoxInfo2()
                                  ?.TextBoxContent;

        if (textBoxContent == null)
        {
            return;
        }

        var c = textBoxContent.Elements().Where(IsTarget);

        // The text-box blocks are pushed onto the same stack, so their paragraphs are written in
        // the normal flow and get paragraph breaks like body text.
        state.Stack.PushElementChildren(c);
    }
}
