/*
 * Converts a WordprocessingML element tree into a ModelConversionState one element at a time.
 * OnEnter dispatches on the element type. It either writes text into the state or pushes chosen
 * children onto state.Stack to be visited later. OnLeave does closing work for a smaller set of
 * types. Each handler chooses which children to push, so a child filtered out here never has its
 * subtree reach the state. Types with no case fall to the default, which pushes all children,
 * while the explicit empty cases drop an element together with everything under it.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

using Cydevex.Documents.Docx.Extensions;
using Cydevex.Documents.Docx.Extensions.OpenXml;
using Cydevex.Documents.Docx.Infrastructure;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.Docx.ModelConversion;

public partial class ModelDocxConverter : DocxConverterBase<ModelConversionState>
{
    protected override void OnEnter(OpenXmlElement target, ModelConversionState state)
    {
        switch (target)
        {
            case Body e:
                OnEnterBody(e, state);
                break;
            case AlternateContent e:
                OnEnterAlternateContent(e, state);
                break;
            case AlternateContentChoice e:
                OnEnterAlternateContentChoice(e, state);
                break;
            case Paragraph e:
                OnEnterParagraph(e, state);
                break;
            case Run e:
                OnEnterRun(e, state);
                break;
            case Hyperlink e:
                OnEnterHyperlink(e, state);
                break;
            case Break e:
                OnEnterBreak(e, state);
                break;
            case CarriageReturn e:
                OnEnterCarriageReturn(e, state);
                break;
            case NoBreakHyphen e:
                OnEnterNoBreakHyphen(e, state);
                break;
            case Ruby e:
                OnEnterRuby(e, state);
                break;
            case RubyBase e:
                OnEnterRubyBase(e, state);
                break;
            case RubyContent e:
                OnEnterRubyContent(e, state);
                break;
            case SoftHyphen e:
                OnEnterSoftHyphen(e, state);
                break;
            case SymbolChar e:
                OnEnterSymbolChar(e, state);
                break;
            case TabChar e:
                OnEnterTabChar(e, state);
                break;
            case Text e:
                OnEnterText(e, state);
                break;
            case Drawing e:
                OnEnterDrawing(e, state);
                break;

            // DateTime
            case YearLong or YearShort or DayLong or DayShort: break;

            // Table
            case Table e:
                OnEnterTable(e, state);
                break;

            // Table properties and the grid carry layout only; returning without pushing children
            // keeps their contents out of the output.
            case TableProperties or TableGrid: break;

            case TableRow e:
                OnEnterTableRow(e, state);
                break;

            case TableCell e:
                OnEnterTableCell(e, state);
                break;

            case SimpleField e:
                OnEnterSimpleField(e, state);
                break;
            case FieldChar e:
                OnEnterFieldChar(e, state);
                break;
            case FieldCode e:
                OnEnterFieldCode(e, state);
                break;

            // Property elements hold formatting, so they add no text and their subtrees are
            // skipped.
            case ParagraphProperties: break;
            case RunProperties: break;
            // Fallback is skipped so that alternate content is not emitted a second time beside
            // the Choice branch handled above; page numbers and positional tabs produce nothing.
            case AlternateContentFallback or PageNumber or PositionalTab: break;
            default:
                // Unlisted elements act as transparent containers: their children are still
                // visited, so text nested inside them is reached.
                state.Stack.PushElementChildren(target.Elements());
                break;
        }
    }

    protected override void OnLeave(OpenXmlElement target, ModelConversionState state)
    {
        // Only these types have leave handlers, several of them empty; leaving any other element
        // does nothing.
        switch (target)
        {
            case Paragraph e:
                OnLeaveParagraph(e, state);
                break;
            case Run e:
                OnLeaveRun(e, state);
                break;
            case Hyperlink e:
                OnLeaveHyperlink(e, state);
                break;
            case Ruby e:
                OnLeaveRuby(e, state);
                break;
            case Drawing e:
                OnLeaveDrawing(e, state);
                break;
            case Table e:
                OnLeaveTable(e, state);
                break;
            case TableRow e:
                OnLeaveTableRow(e, state);
                break;
            case TableCell e:
                OnLeaveTableCell(e, state);
                break;
        }
    }

    /// <summary>
    /// Only Choice children are pushed, so Fallback content is never visited from here.
    /// </summary>
    private void OnEnterAlternateContent(AlternateContent e, ModelConversionState state) =>
        state.Stack.PushElementChildren(e.Elements().Where(x => x is AlternateContentChoice));

    private void OnEnterAlternateContentChoice(AlternateContentChoice e, ModelConversionState state) =>
        state.Stack.PushElementChildren(e.Elements());

    private void OnEnterBody(Body e, ModelConversionState state)
    {
        // Only paragraphs and tables count as body blocks.
        bool IsTarget(OpenXmlElement openXmlElement)
        {
            if (openXmlElement is Paragraph) { return true; }
            if (openXmlElement is Table) { return true; }
            return false;
        }

        // Results of the depth-first search are filtered again by IsTarget, so only paragraphs and
        // tables are pushed; any other element kind the search yields is not visited from the
        // body.
        state.Stack.PushElementChildren(e.DepthFirstSearch(IsTarget).Where(IsTarget));
    }

    /// <summary>
    /// Breaks and carriage returns both map to the platform newline, and the break's type is not
    /// read, so page, column and line breaks all look the same.
    /// </summary>
    private void OnEnterBreak(Break e, ModelConversionState state) => state.AppendText(Environment.NewLine);

    private void OnEnterCarriageReturn(CarriageReturn e, ModelConversionState state) => state.AppendText(Environment.NewLine);

    private void OnEnterDrawing(Drawing e, ModelConversionState state)
    {
        // Resolves the inline or anchor position, then its graphic data and child; a missing step
        // returns without output. OnLeaveDrawing repeats the same chain so that enter and leave go
        // to the matching picture or shape handler.
        if (e.Position() is not { } position) { return; }
        if (position.Switch(inline => inline.Graphic, anchor => anchor.Graphic()) is not { GraphicData: { } graphicData }) { return; }
        if (graphicData.Child() is not { } graphic) { return; }

        graphic.Switch(picture => OnEnterPicture(picture, state), shape => OnEnterShape(shape, state));
    }

    private void OnEnterHyperlink(Hyperlink e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements());

    /// <summary>
    /// The non-breaking hyphen is written as a literal character instead of being dropped.
    /// </summary>
    private void OnEnterNoBreakHyphen(NoBreakHyphen e, ModelConversionState state) => state.AppendText("‑");

    private void OnEnterParagraph(Paragraph e, ModelConversionState state)
    {
        // A paragraph with an outline level 0..8 opens a chapter before its own paragraph starts,
        // titled with its trimmed text; level 9 marks body text.
        if (e.ResolveOutlineLevel().OutlineLevel() is { } lv and < 9)
        {
            // ConvertToText reads the whole paragraph for the chapter title, apart from the
            // traversal that later appends the same text to the paragraph.
            var text = DocxApi.ConvertToText(e).Trim();
            state.NewChapter(lv, text);
        }

        // The paragraph's XPath goes to NewParagraph before any of its content is appended.
        var xpath = e.XPath();
        state.NewParagraph(xpath);

        // The list label from the numbering properties is appended before the children are pushed,
        // so it comes before the paragraph's text; a null label appends nothing.
        if (e.ResolveNumberingProperties().Level().GetNumberingText() is var numbering and { })
        {
            state.AppendText(numbering);
        }

        // OnEnter would ignore ParagraphProperties anyway; filtering here only avoids pushing it.
        state.Stack.PushElementChildren(e.Elements().Where(x => x is not ParagraphProperties));
    }

    private void OnEnterRuby(Ruby e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements());

    private void OnEnterRubyBase(RubyBase e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements());

    private void OnEnterRubyContent(RubyContent e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements());

    /// <summary>
    /// RunProperties is excluded the same way, while all other run content, such as text, tabs,
    /// breaks and drawings, is pushed.
    /// </summary>
    private void OnEnterRun(Run e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements().Where(x => x is not RunProperties));

    /// <summary>
    /// U+00AD is the soft hyphen, kept as an invisible break opportunity.
    /// </summary>
    private void OnEnterSoftHyphen(SoftHyphen e, ModelConversionState state) => state.AppendText("\u00AD");

    private void OnEnterSymbolChar(SymbolChar e, ModelConversionState state)
    {
        // A symbol whose character is null, empty or whitespace appends nothing.
        if (e.Char() is { } text && text.IsNotNullOrWhiteSpace())
        {
            state.AppendText(text);
        }
    }

    private void OnEnterTabChar(TabChar e, ModelConversionState state) => state.AppendText("\t");

    /// <summary>
    /// Only rows are pushed. Rows in turn push only cells, and cells push all their children.
    /// </summary>
    private void OnEnterTable(Table e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements().Where(x => x is TableRow));

    private void OnEnterTableCell(TableCell e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements());

    private void OnEnterSimpleField(SimpleField e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements());

    private void OnEnterFieldChar(FieldChar e, ModelConversionState state)
    {
        // A FieldChar without a type leaves the field state unchanged. With a type, the begin,
        // separate and end markers reach the state in document order.
        if (e.FieldCharType is { HasValue: true })
        {
            state.SetFieldState(e.FieldCharType.Value);
        }

        state.Stack.PushElementChildren(e.Elements());
    }

    private void OnEnterFieldCode(FieldCode e, ModelConversionState state)
    {
        // Instruction text goes to the field state instead of AppendText, so it stays apart from
        // the visible text.
        state.AppendFieldStateValue(e.Text);
        state.Stack.PushElementChildren(e.Elements());
    }

    private void OnEnterTableRow(TableRow e, ModelConversionState state) => state.Stack.PushElementChildren(e.Elements().Where(x => x is TableCell));

    private void OnEnterText(Text e, ModelConversionState state)
    {
        var text = e.Text;
        state.AppendText(text);
    }

    private void OnLeaveDrawing(Drawing e, ModelConversionState state)
    {
        if (e.Position() is not { } position) { return; }
        if (position.Switch(inline => inline.Graphic, anchor => anchor.Graphic()) is not { GraphicData: { } graphicData }) { return; }
        if (graphicData.Child() is not { } graphic) { return; }

        graphic.Switch(picture => OnLeavePicture(picture, state), shape => OnLeaveShape(shape, state));
    }

    private void OnLeaveHyperlink(Hyperlink e, ModelConversionState state)
    {
        // Outside ShowInSquareBracket mode nothing is added. Otherwise the relationship URI is
        // appended after the link's own text, so the text "Home" becomes "Home" followed by the
        // URI in square brackets. A hyperlink whose relationship or URI does not resolve adds
        // nothing.
        if (state.Option.HyperLink != HyperLinkMode.ShowInSquareBracket) { return; }
        if (e.Relationship()?.Uri is { } uri)
        {
            state.AppendText($"[{uri}]");
        }
    }

    private void OnLeaveParagraph(Paragraph e, ModelConversionState state) { }

    private void OnLeaveRuby(Ruby e, ModelConversionState state) { }

    private void OnLeaveRun(Run e, ModelConversionState state) { }

    private void OnLeaveTable(Table e, ModelConversionState state) { }

    private void OnLeaveTableCell(TableCell e, ModelConversionState state) { }

    private void OnLeaveTableRow(TableRow e, ModelConversionState state) { }
}
