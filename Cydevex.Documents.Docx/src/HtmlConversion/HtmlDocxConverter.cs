/*
 * Converts a WordprocessingML element tree into an AngleSharp HTML tree, one Open XML element at a
 * time, through overrides of DocxConverterBase's OnEnter and OnLeave that share one
 * HtmlConversionState. Enter handlers create HTML elements with state.CreateElement and attach
 * them in one of two ways: moving the insertion point with AppendAndMove or Point, or leaving it
 * where it is with AppendNoMove. They also push the Open XML children they want visited onto
 * state.Stack, and leave handlers return the insertion point with MoveParentOf. Paragraphs are
 * placed into section elements keyed by their section properties, into optional border divs, or
 * into ul/ol lists that are found or created per numbering level. Tables rebuild colspan and
 * rowspan from grid spans and merge flags, and drawings become img or svg elements sized and
 * positioned in points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Css;
using AngleSharp.Css.Dom;
using AngleSharp.Dom;
using AngleSharp.Html;
using AngleSharp.Html.Dom;
using AngleSharp.Xml;
using CommunityToolkit.Diagnostics;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Pictures;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Extensions;
using Cydevex.Documents.Docx.Extensions.OpenXml;
using Cydevex.Documents.Docx.Infrastructure;
using Cydevex.Extensions;
using Cydevex.Extensions.Functional;
using Blip = DocumentFormat.OpenXml.Drawing.Blip;
using BreakValues = DocumentFormat.OpenXml.Wordprocessing.BreakValues;
using NumberFormatValues = DocumentFormat.OpenXml.Wordprocessing.NumberFormatValues;
using Picture = DocumentFormat.OpenXml.Drawing.Pictures.Picture;
using Word = DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.HtmlConversion;

/// <summary>
/// All per-element work shares one HtmlConversionState. state.Current is the HTML insertion point
/// and state.Stack holds the Open XML elements still to visit. The section and numbering lookups
/// also live there, so later paragraphs can find containers that earlier ones created.
/// </summary>
public class HtmlDocxConverter : DocxConverterBase<HtmlConversionState>
{
    /// <summary>
    /// Dispatches an entered Open XML element by its runtime type, and the first matching case
    /// wins. Each handler decides for itself which children are pushed onto state.Stack, so nothing
    /// below an element is visited unless its handler pushes it.
    /// </summary>
    protected override void OnEnter(OpenXmlElement target, HtmlConversionState state)
    {
        switch (target)
        {
            case Body body:
                OnEnterBody(body, state);
                break;
            case AlternateContent alternateContent:
                OnEnterAlternateContent(alternateContent, state);
                break;
            case AlternateContentChoice alternateContent:
                OnEnterAlternateContentChoice(alternateContent, state);
                break;
            case Paragraph paragraph:
                OnEnterParagraph(paragraph, state);
                break;
            case Run run:
                OnEnterRun(run, state);
                break;
            case Hyperlink hyperlink:
                OnEnterHyperlink(hyperlink, state);
                break;
            case Break @break:
                OnEnterBreak(@break, state);
                break;
            case CarriageReturn carriageReturn:
                OnEnterCarriageReturn(carriageReturn, state);
                break;
            case NoBreakHyphen noBreakHyphen:
                OnEnterNoBreakHyphen(noBreakHyphen, state);
                break;
            case Ruby ruby:
                OnEnterRuby(ruby, state);
                break;
            case RubyBase ruby:
                OnEnterRubyBase(ruby, state);
                break;
            case RubyContent ruby:
                OnEnterRubyContent(ruby, state);
                break;
            case SoftHyphen softHyphen:
                OnEnterSoftHyphen(softHyphen, state);
                break;
            case SymbolChar symbolChar:
                OnEnterSymbolChar(symbolChar, state);
                break;
            case TabChar tabChar:
                OnEnterTabChar(tabChar, state);
                break;
            case Text text:
                OnEnterText(text, state);
                break;
            case Drawing drawing:
                OnEnterDrawing(drawing, state);
                break;
            case Table table:
                OnEnterTable(table, state);
                break;
            case TableRow tableRow:
                OnEnterTableRow(tableRow, state);
                break;
            case TableCell tableCell:
                OnEnterTableCell(tableCell, state);
                break;
            case SimpleField simpleField:
                OnEnterSimpleField(simpleField, state);
                break;
            case FieldChar fieldChar:
                OnEnterFieldChar(fieldChar, state);
                break;
            case FieldCode fieldCode:
                OnEnterFieldCode(fieldCode, state);
                break;
            // These kinds are skipped together with their subtrees: nothing is emitted and no
            // children are pushed. Properties, page-number and date fields, positional tabs, table
            // grid data and the fallback branch of alternate content therefore never reach the
            // output.
            case ParagraphProperties: // bypass
            case RunProperties: // bypass
            case PageNumber: // bypass
            case PositionalTab: // bypass
            case YearLong: // bypass
            case YearShort: // bypass
            case DayLong: // bypass
            case DayShort: // bypass
            case TableProperties: // bypass
            case TableGrid: // bypass
            case AlternateContentFallback: // bypass
                break;
            // Any other element type produces no HTML of its own, but its children are pushed, so
            // their content still reaches the output at the current insertion point.
            default:
                state.Stack.PushElementChildren(target.Elements());
                break;
        }
    }

    /// <summary>
    /// Closes what the matching Enter handler opened. Kinds that create a container and move into
    /// it call MoveParentOf to bring the insertion point back up. The listed kinds, and any type
    /// not listed at all, leave the state untouched.
    /// </summary>
    protected override void OnLeave(OpenXmlElement target, HtmlConversionState state)
    {
        switch (target)
        {
            case Body:
            case AlternateContent:
            case AlternateContentChoice:
            case Word.Break:
            case CarriageReturn:
            case NoBreakHyphen:
            case PageNumber:
            case PositionalTab:
            case RubyBase:
            case RubyContent:
            case SoftHyphen:
            case SymbolChar:
            case TabChar:
            case Text:
            case YearLong:
            case YearShort:
            case DayLong:
            case DayShort:
            case TableProperties:
            case TableGrid:
            case FieldChar:
            case FieldCode:
            case SimpleField:
                break;
            case Paragraph paragraph:
                OnLeaveParagraph(paragraph, state);
                break;
            case Run run:
                OnLeaveRun(run, state);
                break;
            case Hyperlink hyperlink:
                OnLeaveHyperlink(hyperlink, state);
                break;
            case Ruby ruby:
                OnLeaveRuby(ruby, state);
                break;
            case Drawing drawing:
                OnLeaveDrawing(drawing, state);
                break;
            case Table table:
                OnLeaveTable(table, state);
                break;
            case TableRow tableRow:
                OnLeaveTableRow(tableRow, state);
                break;
            case TableCell tableCell:
                OnLeaveTableCell(tableCell, state);
                break;
        }
    }

    private void OnEnterBody(Body body, HtmlConversionState state)
    {
        // Local filter used both to guide the search and to keep only paragraphs and tables from
        // its results.
        static bool IsTarget(OpenXmlElement openXmlElement)
        {
            return openXmlElement is Paragraph || openXmlElement is Table;
        }

        // Records, for each block element, the SectionProperties that governs it;
        // FindOrAppendParagraphSection later reads this map to put each paragraph into the
        // matching section element.
        foreach (var (properties, elements) in body.SectionPropertyMappings())
        {
            foreach (var element in elements)
            {
                state.SectionPropertyMapping.Add(element, properties);
            }
        }

        // Only paragraphs and tables found by the search are pushed, so other body content, such
        // as the body's own section properties, is not visited.
        state.Stack.PushElementChildren(body.DepthFirstSearch(IsTarget).Where(IsTarget));
    }

    private void OnEnterAlternateContent(AlternateContent alternateContent, HtmlConversionState state)
    {
        // Only the Choice branches are pushed, and the Fallback branch is also bypassed in
        // OnEnter, so fallback content is not emitted alongside them.
        state.Stack.PushElementChildren(
            alternateContent.Elements().Where(x => x is AlternateContentChoice));
    }

    private void OnEnterAlternateContentChoice(AlternateContentChoice alternateContent, HtmlConversionState state)
    {
        state.Stack.PushElementChildren(
            alternateContent.Elements());
    }

    private void OnEnterParagraph(Paragraph paragraph, HtmlConversionState state)
    {
        // When the paragraph mark is vanished and an earlier paragraph exists, this paragraph does
        // not start a new block. Only its runs are pushed, and no paragraph element, section or
        // border container is created for it.
        var containsSpecVanish = paragraph.ParagraphProperties.ContainsSpecVanish();
        if (containsSpecVanish == true && state.PointLastParagraph() is not null)
        {
            state.Stack.PushElementChildren(
                paragraph.Elements().Where(x => x is Run));
            return;
        }

        // Placement is resolved in two steps. First comes the section element for this paragraph,
        // which is null if the mapping has none. Then comes the container inside it or at the
        // insertion point, which may be a border div.
        var section = FindOrAppendParagraphSection(paragraph, state);
        var target = FindParagraphTarget(section, paragraph, state);

        // The paragraph kind chooses the HTML shape: p, h1 to h6, or an li inside a list; unknown
        // kinds fall back to a plain p.
        switch (paragraph.GetParagraphKind())
        {
            case ParagraphKind.Paragraph:
                OnEnterParagraphParagraph(target, paragraph, state);
                break;
            case ParagraphKind.Heading:
                OnEnterParagraphHeading(target, paragraph, state);
                break;
            case ParagraphKind.Numbering:
                OnEnterParagraphList(target, paragraph, state);
                break;
            default:
                OnEnterParagraphParagraph(target, paragraph, state);
                break;
        }
    }

    private void OnLeaveParagraph(Paragraph paragraph, HtmlConversionState state)
    {
        state.MoveParentOf(paragraph);
    }

    private void OnEnterRun(Run run, HtmlConversionState state)
    {
        // The run's character formatting becomes inline CSS on a span tagged with the Run role.
        // The insertion point moves into that span, so the text, tabs and hyphens below are
        // written inside it.
        var css = run.GenerateCss();

        var element = state.CreateElement(TagNames.Span, run, ElementRole.Run);
        element.GetStyle().Update(css);

        state.AppendAndMove(element);

        // RunProperties is already reflected in the CSS, so only content children are visited.
        state.Stack.PushElementChildren(
            run.Elements().Where(x => x is not RunProperties));
    }

    private void OnLeaveRun(Run run, HtmlConversionState state)
    {
        state.MoveParentOf(run);
    }

    private void OnEnterHyperlink(Hyperlink hyperlink, HtmlConversionState state)
    {
        // The target URL comes from the hyperlink's relationship. With no relationship, or with a
        // script scheme, the anchor is still emitted but without href, so its text is kept.
        var relationship = hyperlink.Relationship();
        var url = relationship?.Uri;

        var element = (IHtmlAnchorElement)state.CreateElement(TagNames.A, hyperlink);
        if (url is not null)
        {
            var href = url.ToString();
            if (!IsScriptUrl(href))
            {
                element.Href = href;
            }
        }

        state.AppendAndMove(element);

        state.Stack.PushElementChildren(
            hyperlink.Elements());
    }

    private void OnLeaveHyperlink(Hyperlink hyperlink, HtmlConversionState state)
    {
        state.MoveParentOf(hyperlink);
    }

    /// <summary>
    /// Decides whether a URL uses the javascript or vbscript scheme after dropping every control
    /// and whitespace character, so split or padded schemes are still recognized. Example: " Java
    /// Script:x" becomes "JavaScript:x", whose scheme "JavaScript" matches ignoring case, so true
    /// is returned. "page.html" has no colon and returns false.
    /// </summary>
    private static bool IsScriptUrl(string url)
    {
        var normalized = new string(url.Where(c => !char.IsControl(c) && !char.IsWhiteSpace(c)).ToArray());
        var colon = normalized.IndexOf(':');
        if (colon < 0)
        {
            return false;
        }

        var scheme = normalized[..colon];
        return scheme.Equals("javascript", StringComparison.OrdinalIgnoreCase)
               || scheme.Equals("vbscript", StringComparison.OrdinalIgnoreCase);
    }

    private void OnEnterBreak(Word.Break @break, HtmlConversionState state)
    {
        // A break with no type attribute, a text-wrapping break and any other type all become a
        // plain br; page and column breaks add a break-after style.
        var breakValue = @break.Break();

        if (breakValue is null)
        {
            var end = state.CreateElement(TagNames.Br, @break);
            state.AppendNoMove(end);
        }
        else if (breakValue == BreakValues.Page)
        {
            var page = state.CreateElement(TagNames.Br, @break);
            page.GetStyle().SetProperty("break-after", "page");
            state.AppendNoMove(page);
        }
        else if (breakValue == BreakValues.Column)
        {
            // The column br is placed directly in the section, and the inline elements that were
            // open at the insertion point are reopened after it.
            var column = new Stack<IElement>();
            // Without an enclosing section element the column break has no place to go and is
            // dropped.
            var section = state.Current.Find(ElementRole.Section);
            if (section is null)
            {
                return;
            }

            var openElement = state.Current;
            // Collects ancestors from the insertion point upward, stopping at the one whose parent
            // is the section; that one is not collected, and reaching the document root also ends
            // the walk. Example: for span inside a inside p inside section, the stack holds span
            // and then a, with a on top.
            while (openElement.ParentElement != section)
            {
                column.Push(openElement);
                if (openElement.ParentElement is null)
                {
                    break;
                }

                openElement = openElement.ParentElement;
            }

            var element = state.CreateElement(TagNames.Br, @break);
            element.GetStyle().SetProperty("break-after", "column");
            section.AppendElement(element);

            var result = section;
            // Popping restores outer-to-inner order. Clone(false) copies each element without its
            // children, and the last clone becomes the insertion point. In the example, an empty a
            // clone goes under the section and an empty span clone goes under it.
            while (column.TryPop(out var e))
            {
                var current = (IElement)e.Clone(false);
                result = result.AppendElement(current);
            }

            state.Point(result);
        }
        else if (breakValue == BreakValues.TextWrapping)
        {
            var br = state.CreateElement(TagNames.Br, @break);
            state.AppendNoMove(br);
        }
        else
        {
            var br = state.CreateElement(TagNames.Br, @break);
            state.AppendNoMove(br);
        }
    }

    private void OnEnterCarriageReturn(CarriageReturn carriageReturn, HtmlConversionState state)
    {
        var element = state.CreateElement(TagNames.Br, carriageReturn);
        state.AppendNoMove(element);
    }

    private void OnEnterNoBreakHyphen(NoBreakHyphen noBreakHyphen, HtmlConversionState state)
    {
        // Writes a U+2011 non-breaking hyphen into the current element. Assigning TextContent
        // replaces that element's children with one text node holding the combined text, so text
        // accumulates on the innermost open element, normally the run span.
        state.Current.TextContent += "\u2011";
    }

    private void OnEnterRuby(Ruby ruby, HtmlConversionState state)
    {
        // Opens a ruby element tagged with the Ruby role, which OnEnterRubyContent looks up to
        // attach the annotation.
        var element = state.CreateElement(TagNames.Ruby, ruby, ElementRole.Ruby);
        state.AppendAndMove(element);

        state.Stack.PushElementChildren(
            ruby.Elements());
    }

    private void OnLeaveRuby(Ruby ruby, HtmlConversionState state)
    {
        state.MoveParentOf(ruby);
    }

    private void OnEnterRubyBase(RubyBase ruby, HtmlConversionState state)
    {
        // The base text needs no wrapper; its runs are written straight into the open ruby
        // element.
        state.Stack.PushElementChildren(
            ruby.Elements());
    }

    private void OnEnterRubyContent(RubyContent ruby, HtmlConversionState state)
    {
        // Ruby text is emitted only inside an open ruby element; outside one it is dropped.
        var container = state.Current.Find(ElementRole.Ruby);
        if (container is null)
        {
            return;
        }

        // The annotation is read as one string and set as the text of an rt element, because the
        // RubyContent's own children are never pushed.
        var content = ruby.RubyContent();

        var element = state.CreateElement(TagNames.Rt, ruby);
        element.TextContent = content;

        state.AppendNoMove(element);

        container.AppendElement(element);
    }

    private void OnEnterSoftHyphen(SoftHyphen softHyphen, HtmlConversionState state)
    {
        // Appends a U+00AD soft hyphen as text, with the same TextContent behavior as the other
        // single characters.
        state.Current.TextContent += "\u00AD";
    }

    private void OnEnterSymbolChar(SymbolChar symbolChar, HtmlConversionState state)
    {
        // A symbol without a character value produces nothing. Otherwise the character goes into
        // its own span, using the symbol font as font-family when one is given, and the insertion
        // point stays put.
        var c = symbolChar.Char();
        if (c is null)
        {
            return;
        }

        var font = symbolChar.Font();

        var element = state.CreateElement(TagNames.Span, symbolChar);
        element.TextContent = c;

        if (font is not null)
        {
            element.GetStyle().SetFontFamily(font);
        }

        state.AppendNoMove(element);
    }

    private void OnEnterTabChar(TabChar tabChar, HtmlConversionState state)
    {
        state.Current.TextContent += "\t";
    }

    private void OnEnterText(Text text, HtmlConversionState state)
    {
        // Appends the text to the current element, which is the run span when the text came
        // through OnEnterRun.
        state.Current.TextContent += text.Text;
    }

    private void OnEnterDrawing(Drawing drawing, HtmlConversionState state)
    {
        // Each step below returns without output when a piece is missing: no inline or anchor
        // position, no graphic data, or a graphic that yields neither a picture nor a shape
        // element.
        var position = drawing.Position();
        if (position is null)
        {
            return;
        }

        var graphic = position.Switch(
            inline => inline.Graphic,
            anchor => anchor.Graphic());

        if (graphic?.GraphicData is null)
        {
            return;
        }

        var data = graphic.GraphicData.Child();
        if (data is null)
        {
            return;
        }

        // A picture yields an img appended without moving the insertion point. A shape yields an
        // svg whose foreignObject becomes the insertion point for its text box content.
        var imageContainerElement = data.Switch(
            picture => Image(picture, state),
            shape => Svg(shape, state));

        if (imageContainerElement is null)
        {
            return;
        }

        // Inline drawings get only width and height. Anchored ones also get a position, taken
        // either from the simple position coordinates or from the relative-from and alignment
        // settings.
        position.Switch(
            inline => Inline(inline, imageContainerElement),
            anchor =>
            {
                if (anchor.IsSimplePosition() == true)
                {
                    AnchorSimplePosition(anchor, imageContainerElement);
                }
                else
                {
                    AnchorPosition(anchor, imageContainerElement);
                }
            });
    }

    private void OnLeaveDrawing(Drawing drawing, HtmlConversionState state)
    {
        state.MoveParentOf(drawing);
    }

    private void OnEnterTable(Table table, HtmlConversionState state)
    {
        // Table-level formatting becomes inline CSS, and border-collapse is set to collapse so
        // adjacent cell borders are merged rather than drawn twice.
        var css = table.GenerateCss();
        var caption = table.Caption();
        var description = table.Description();

        var element = state.CreateElement(TagNames.Table, table, ElementRole.Table);
        element.GetStyle().Update(css);
        element.GetStyle().SetBorderCollapse("collapse");

        // A caption is appended before any rows are pushed, so it is the table's first child; the
        // description is exposed as the title attribute.
        if (caption is not null)
        {
            var captionElement = state.CreateElement(TagNames.Caption, table);
            captionElement.TextContent = caption;
            element.AppendElement(captionElement);
        }

        if (description is not null)
        {
            element.SetAttribute(AttributeNames.Title, description);
        }

        state.AppendAndMove(element);

        state.Stack.PushElementChildren(
            table.Elements().Where(x => x is TableRow));
    }

    private void OnLeaveTable(Table table, HtmlConversionState state)
    {
        state.MoveParentOf(table);
    }

    private void OnEnterTableRow(TableRow e, HtmlConversionState state)
    {
        // A row outside an open table element is dropped along with all of its cells.
        var table = state.Current.Find(ElementRole.Table);
        if (table is null)
        {
            return;
        }

        var css = e.GenerateCss();

        var element = state.CreateElement(TagNames.Tr, e, ElementRole.TableRow);
        element.GetStyle().Update(css);

        state.AppendAndMove(element);

        state.Stack.PushElementChildren(
            e.Elements().Where(x => x is TableCell));
    }

    private void OnLeaveTableRow(TableRow e, HtmlConversionState state)
    {
        state.MoveParentOf(e);
    }

    private void OnEnterTableCell(TableCell e, HtmlConversionState state)
    {
        // Merge data is read first because a continuation cell creates no td of its own; it widens
        // or lengthens an earlier one instead.
        var gridSpan = e.GridSpan();
        var horizontalMerge = e.HorizontalMerge();
        var verticalMerge = e.VerticalMerge();

        var table = state.Current.Find(ElementRole.Table);
        if (table is null)
        {
            return;
        }

        var row = state.Current.Find(ElementRole.TableRow);
        if (row is null)
        {
            return;
        }

        // Horizontal continuation: the row's last td gets one more column and becomes the
        // insertion point. This cell's own children are not pushed, so its content is not
        // converted.
        if (horizontalMerge)
        {
            var lastCell = row.Children.LastOrDefault(x => x.LocalName == TagNames.Td);
            if (lastCell is IHtmlTableCellElement cell)
            {
                cell.ColumnSpan += 1;
                state.Point(lastCell);
                return;
            }
        }

        // Vertical continuation: both rows are expanded into one entry per grid column, and the
        // entry at the current row's column count is the cell above. Example: a previous row of A
        // (colspan 2) and B gives [A, A, B]. If the current row already holds one td with colspan
        // 2, index 2 picks B and its rowspan grows by one.
        if (verticalMerge)
        {
            var prevRow = GetPrevTableRow(state.Current);
            if (prevRow is not null)
            {
                var rowMap = GetTableRowMap(prevRow);

                var currentRowMap = GetTableRowMap(row);

                var index = currentRowMap.Count;
                // With no previous row, or no cell at that column in it, the cell falls through
                // and a new td is created.
                if (index < rowMap.Count)
                {
                    if (rowMap[index] is IHtmlTableCellElement cell)
                    {
                        cell.RowSpan += 1;
                        return;
                    }
                }
            }
        }

        // A normal cell becomes a td, and gridSpan, when present, is copied into colspan.
        var element = state.CreateElement(TagNames.Td, e, ElementRole.TableCell);
        if (element is IHtmlTableCellElement tableCellElement && gridSpan.HasValue)
        {
            gridSpan.Value.Pipe(i => tableCellElement.ColumnSpan = i);
        }

        var css = e.GenerateCss();
        element.GetStyle().Update(css);

        // The td is appended to the row found through Find rather than to state.Current, and then
        // becomes the insertion point for the cell's paragraphs and nested tables.
        var current = row.AppendElement(element);
        state.Point(current);

        state.Stack.PushElementChildren(
            e.Elements());
    }

    private void OnEnterSimpleField(SimpleField e, HtmlConversionState state)
    {
        state.Stack.PushElementChildren(e.Elements());
    }

    private void OnEnterFieldChar(FieldChar e, HtmlConversionState state)
    {
        state.Stack.PushElementChildren(e.Elements());
    }

    private void OnEnterFieldCode(FieldCode e, HtmlConversionState state)
    {
        state.Stack.PushElementChildren(e.Elements());
    }

    private void OnLeaveTableCell(TableCell e, HtmlConversionState state)
    {
        state.MoveParentOf(e);
    }

    /// <summary>
    /// Returns the section element for a paragraph listed in SectionPropertyMapping, creating it on
    /// first use, or null when the paragraph is not in the map. Sections are keyed by the
    /// SectionProperties hash code, so paragraphs governed by the same properties land in one
    /// section element.
    /// </summary>
    private static IElement? FindOrAppendParagraphSection(Paragraph paragraph, HtmlConversionState state)
    {
        if (state.SectionPropertyMapping.TryGetValue(paragraph, out var sectionProperties))
        {
            if (state.SectionMapping.TryGetValue(sectionProperties.GetHashCode(), out var section))
            {
                return section;
            }
            else
            {
                return CreateSection(sectionProperties, state);
            }
        }

        return null;
    }

    /// <summary>
    /// Builds a section element with rtl direction for bidirectional sections and container CSS
    /// from the section properties. It is registered in SectionMapping and appended to the root, so
    /// sections appear in the order their first paragraphs are met.
    /// </summary>
    private static IElement CreateSection(SectionProperties sectionProperties, HtmlConversionState state)
    {
        var section = state.CreateElement(TagNames.Section, sectionProperties, ElementRole.Section);
        if (section is IHtmlElement htmlElement && sectionProperties.IsBiDi() == true)
        {
            htmlElement.Direction = "rtl";
        }

        state.SectionMapping.Add(sectionProperties.GetHashCode(), section);
        section.GetStyle().Update(sectionProperties.GenerateContainerCss());

        state.Root.AppendElement(section);

        return section;
    }

    /// <summary>
    /// Chooses the container for a new paragraph. With a section, it is the section itself or a
    /// border div inside it. Without one, the insertion point's role decides: an unroled element is
    /// used as is, a border div gives way to its parent, and an open paragraph gives way to what
    /// Find returns for ElementRole.None, falling back to the insertion point when that is null.
    /// </summary>
    private static IElement FindParagraphTarget(IElement? section, Paragraph paragraph, HtmlConversionState state)
    {
        if (section is not null)
        {
            if (paragraph.ResolveParagraphBorders().Available())
            {
                return FindOrAppendBorder(section, paragraph, state);
            }
            else
            {
                return section;
            }
        }

        var paragraphTarget = state.Current.GetRole() switch
        {
            ElementRole.None => state.Current,
            ElementRole.ParagraphBorder => state.Current.ParentElement ?? state.Current,
            ElementRole.Paragraph => state.Current.Find(ElementRole.None) ?? state.Current,
            _ => state.Current
        };

        // Bordered paragraphs are wrapped in a border div under whichever container was chosen.
        if (paragraph.ResolveParagraphBorders().Available())
        {
            return FindOrAppendBorder(paragraphTarget, paragraph, state);
        }
        else
        {
            return paragraphTarget;
        }
    }

    /// <summary>
    /// Consecutive paragraphs with an equal border hash share one div, so a box drawn around
    /// several paragraphs stays one box. A different hash, or no border child, starts a new div
    /// whose CSS takes into account the summed left indents of the container chain.
    /// </summary>
    private static IElement FindOrAppendBorder(IElement target, Paragraph paragraph, HtmlConversionState state)
    {
        var border = paragraph.GetBorderHashCode();

        var lastBorderChild = target.FindLastBorderChild();
        if (lastBorderChild is not null && lastBorderChild.GetBorder() is { } value && value == border)
        {
            return lastBorderChild;
        }

        var container = state.CreateElement(TagNames.Div, paragraph, ElementRole.ParagraphBorder);
        container.SetBorder(border);
        container.GetStyle().Update(paragraph.GenerateCssForBorderContainer(state.GetSumOfAbsoluteLeftInInches(target)));

        return target.AppendElement(container);
    }

    /// <summary>
    /// Creates the p element, sets rtl direction when bidi resolves true, and computes the CSS
    /// against the target's accumulated left indent; SetLeft records this paragraph's own absolute
    /// left indent on the element.
    /// </summary>
    private static void OnEnterParagraphParagraph(IElement paragraphTarget, Paragraph paragraph, HtmlConversionState state)
    {
        var element = state.CreateElement(TagNames.P, paragraph, ElementRole.Paragraph);
        if (element is IHtmlElement htmlElement && paragraph.ResolveBiDi().BiDi() == true)
        {
            htmlElement.Direction = "rtl";
        }

        var css = paragraph.GenerateCss(state.GetSumOfAbsoluteLeftInInches(paragraphTarget));
        element.GetStyle().Update(css);
        element.SetLeft(paragraph.AbsoluteLeftInInches());

        // The new paragraph becomes the insertion point. Its children are pushed without
        // ParagraphProperties, which is already reflected in the CSS.
        var current = paragraphTarget.AppendElement(element);
        state.Point(current);

        state.Stack.PushElementChildren(
            paragraph.Elements().Where(x => x is not ParagraphProperties));
    }

    private static void OnEnterParagraphHeading(IElement paragraphTarget, Paragraph paragraph, HtmlConversionState state)
    {
        var heading1 = TagNames.H1;
        var heading2 = TagNames.H2;
        var heading3 = TagNames.H3;
        var heading4 = TagNames.H4;
        var heading5 = TagNames.H5;
        var heading6 = TagNames.H6;

        // Outline levels 0 to 5 map to h1 to h6, levels 6 to 8 are clamped to h6, and any other
        // value gives p. Example: level 2 yields h3.
        var outlineLevel = paragraph.ResolveOutlineLevel().OutlineLevel();

        var tagName = outlineLevel switch
        {
            0 => heading1,
            1 => heading2,
            2 => heading3,
            3 => heading4,
            4 => heading5,
            5 => heading6,
            6 => heading6, // Not supported on html
            7 => heading6, // Not supported on html
            8 => heading6, // Not supported on html
            _ => TagNames.P
        };

        var element = state.CreateElement(tagName, paragraph, ElementRole.Paragraph);
        if (element is IHtmlElement htmlElement && paragraph.ResolveBiDi().BiDi() == true)
        {
            htmlElement.Direction = "rtl";
        }

        var css = paragraph.GenerateCss(state.GetSumOfAbsoluteLeftInInches(paragraphTarget));
        element.GetStyle().Update(css);
        element.SetLeft(paragraph.AbsoluteLeftInInches());

        var current = paragraphTarget.AppendElement(element);
        state.Point(current);

        state.Stack.PushElementChildren(
            paragraph.Elements().Where(x => x is not ParagraphProperties));
    }

    private static void OnEnterParagraphList(IElement paragraphTarget, Paragraph paragraph, HtmlConversionState state)
    {
        // A numbering paragraph without a resolvable level is dropped entirely: no element is
        // created and its runs are not visited.
        var level = paragraph.ResolveNumberingProperties().Level();
        if (level is null)
        {
            return;
        }

        // The list container is found or created before the li, so the item goes into the list
        // that matches this level.
        var numbering = FindOrAppendNumbering(level, paragraphTarget, paragraph, state);

        var element = state.CreateElement(TagNames.Li, paragraph, ElementRole.NumberingItem);
        var css = paragraph.GenerateCss(state.GetSumOfAbsoluteLeftInInches(paragraphTarget));
        element.GetStyle().Update(css);

        if (element is IHtmlElement htmlElement && paragraph.ResolveBiDi().BiDi() == true)
        {
            htmlElement.Direction = "rtl";
        }

        // With explicit numbering text, the marker is rendered as a leading span and the browser's
        // list marker is switched off. Without it, the level's text-format CSS is applied, then
        // the paragraph CSS again, so paragraph settings win where both set a property.
        var text = level.GetNumberingText();
        if (text is not null)
        {
            var numberingElement = state.CreateElement(TagNames.Span, level, ElementRole.NumberingSymbol);
            numberingElement.GetStyle().Update(level.CssNumberingText());
            numberingElement.TextContent = text;
            element.AppendElement(numberingElement);

            element.GetStyle().SetProperty(PropertyNames.ListStyleType, "none");
        }
        else
        {
            element.GetStyle().Update(level.CssTextFormat());
            element.GetStyle().Update(paragraph.GenerateCss(state.GetSumOfAbsoluteLeftInInches(paragraphTarget)));
        }

        element.SetLeft(paragraph.AbsoluteLeftInInches());

        var suffix = level.GetNumberingTextSuffix();
        if (suffix is not null)
        {
            var suffixElement = state.CreateElement(TagNames.Span, level, ElementRole.NumberingSymbol);
            suffixElement.GetStyle().SetProperty(PropertyNames.WhiteSpace, "pre-wrap");
            suffixElement.TextContent = suffix;
        }

        // The li is appended to the list element and becomes the insertion point for the
        // paragraph's content.
        var current = numbering.AppendElement(element);
        state.Point(current);

        state.Stack.PushElementChildren(
            paragraph.Elements().Where(x => x is not ParagraphProperties));
    }

    /// <summary>
    /// Walks down the chain of lists that are last children of the target, then checks them from
    /// deepest to shallowest. A list with the same level hash is reused, and the first list whose
    /// index is lower than this level gets a new nested list. If none qualifies, a new list is
    /// created directly in the target.
    /// </summary>
    private static IElement FindOrAppendNumbering(Level level, IElement target, Paragraph paragraph, HtmlConversionState state)
    {
        var levelHash = level.GetHashCode();
        // A level without an index is treated as index 1.
        var levelIndex = level.LevelIndex() ?? 1;

        var currentTagStack = new Stack<IElement>();
        var latestTarget = target;

        // Only a chain of lists is followed; any other last child ends the walk, so a paragraph
        // placed after non-list content starts a fresh list.
        while (latestTarget.LastElementChild is not null)
        {
            if (latestTarget.LastElementChild.GetRole() != ElementRole.Numbering)
            {
                break;
            }

            currentTagStack.Push(latestTarget.LastElementChild);

            latestTarget = latestTarget.LastElementChild;
        }

        // Example: the target holds a list with index 0 whose last child is a list with index 1. A
        // level-1 paragraph with the same hash reuses the inner list, and a level-2 paragraph gets
        // a new list nested in the inner one. A level-0 paragraph with a new hash passes both
        // lists and gets a new top-level list.
        while (currentTagStack.Count > 0)
        {
            var e = currentTagStack.Pop();
            if (e.GetNumberingLevel() == levelHash)
            {
                return e;
            }

            if (e.GetNumberingIndex() < levelIndex)
            {
                return CreateNumbering(e, paragraph, state, level, levelHash, levelIndex);
            }
        }

        return CreateNumbering(target, paragraph, state, level, levelHash, levelIndex);
    }

    /// <summary>
    /// A bullet or missing number format yields ul, and any other format yields ol with start
    /// copied from the level when present. The level hash and index are stored on the element for
    /// FindOrAppendNumbering's later lookups.
    /// </summary>
    private static IElement CreateNumbering(IElement target, Paragraph paragraph, HtmlConversionState state, Level level, int levelHash, int levelIndex)
    {
        var nf = level.NumberingFormat.NumberingFormat();
        var element = nf switch
        {
            null => state.CreateElement(TagNames.Ul, paragraph, ElementRole.Numbering),
            NumberFormatValues.Bullet => state.CreateElement(TagNames.Ul, paragraph, ElementRole.Numbering),
            _ => state.CreateElement(TagNames.Ol, paragraph, ElementRole.Numbering)
        };

        if (element is IHtmlOrderedListElement newOrderedList)
        {
            if (level.StartNumberingValue?.StartNumberingValue() is { } value)
            {
                newOrderedList.Start = value;
            }
        }

        element.SetNumberingLevel(levelHash);
        element.SetNumberingIndex(levelIndex);

        return target.AppendElement(element);
    }

    /// <summary>
    /// Returns an img for a picture with a resolvable source, or null, in which case the drawing
    /// produces no output.
    /// </summary>
    private static IElement? Image(Picture picture, HtmlConversionState state)
    {
        if (picture.BlipFill?.Blip is not { } blip)
        {
            return null;
        }

        var src = ResolveSrcAttribute(blip, state.ImageReaderMemoryCache);
        if (src is null)
        {
            return null;
        }

        var element = state.CreateElement(TagNames.Img, picture, ElementRole.Image);
        // The description becomes the alt text, and a hidden flag sets a display attribute to
        // none. The img is then appended without moving the insertion point.
        if (element is IHtmlImageElement imageElement)
        {
            imageElement.Source = src;

            var description = picture.NonVisualPictureProperties?.NonVisualDrawingProperties.Description();
            if (description is null)
            {
                // do nothing.
            }
            else
            {
                description.Pipe(x => imageElement.AlternativeText = x);
            }
            
            if (picture.NonVisualPictureProperties?.NonVisualDrawingProperties.Hidden() == true)
            {
                imageElement.SetAttribute(PropertyNames.Display, "none");
            }

            state.AppendNoMove(imageElement);
        }

        return element;
    }

    /// <summary>
    /// Embedded images are inlined as data URIs through the cache. Linked images use the external
    /// relationship's URI, in absolute form when it has one. The embed id wins when both are present, and null means no img
    /// is produced.
    /// </summary>
    internal static string? ResolveSrcAttribute(Blip b, DocxImageReaderMemoryCache memoryCache)
    {
        {
            var relationId = b.Embed();
            if (relationId is not null)
            {
                return memoryCache.ReadEmbedImageAsDataScheme(relationId);
            }
        }

        {
            var relationId = b.Link();
            if (relationId is not null)
            {
                // Linked images need the main document part and its external relationship; if
                // either is missing, the result is null.
                var relationship = b.GetMainDocumentPart()?.GetExternalRelationship(relationId);
                var uri = relationship?.Uri;
                // A relative link keeps its original string, so it resolves against wherever the
                // HTML ends up.
                return uri is null ? null : uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds an svg for a shape that has shape properties. The svg takes the shape size in points,
    /// a g child is translated by the shape offset, and a full-size foreignObject inside it becomes
    /// the insertion point. The text box's paragraphs, tables and content controls therefore render
    /// inside the shape.
    /// </summary>
    private static IElement? Svg(WordprocessingShape wsp, HtmlConversionState state)
    {
        var sp = wsp.ShapeProperties();
        if (sp is null)
        {
            return null;
        }

        var svg = state.CreateElement(TagNames.Svg, wsp, ElementRole.Svg);
        // Appended to the insertion point before its children are built, so it sits where the
        // drawing occurs.
        state.Current.AppendElement(svg);

        var svgG = state.CreateElement(
            document => document.CreateElement("http://www.w3.org/2000/svg", "g"));
        svgG.SetAttribute(PropertyNames.Width, "100%");
        svgG.SetAttribute(PropertyNames.Height, "100%");

        if (sp.Transform2D?.Extents.WidthInPt() is { } width)
        {
            svg.SetAttribute(PropertyNames.Width, FormattableString.Invariant($"{width:0.00}pt"));
        }

        if (sp.Transform2D?.Extents.HeightInPt() is { } height)
        {
            svg.SetAttribute(PropertyNames.Height, FormattableString.Invariant($"{height:0.00}pt"));
        }

        var offsetX = sp.Transform2D?.Offset.OffsetX() ?? 0;
        var offsetY = sp.Transform2D?.Offset.OffsetY() ?? 0;
        // Missing offsets default to 0, giving translate(0 0).
        svgG.SetAttribute("transform", $"translate({offsetX} {offsetY})");

        svg.AppendElement(svgG);

        var foreignObject = state.CreateElement(
            document => document.CreateElement("http://www.w3.org/2000/svg", "foreignObject"));
        foreignObject.SetAttribute(PropertyNames.Width, "100%");
        foreignObject.SetAttribute(PropertyNames.Height, "100%");

        svgG.AppendElement(foreignObject);
        state.Point(foreignObject);
        
        bool IsTarget(OpenXmlElement openXmlElement)
        {
            return openXmlElement is Paragraph or Table or SdtBlock;
        }

        // A shape without text box content pushes nothing, leaving the foreignObject empty.
        var textParent = wsp.TextBoxInfo2()?.TextBoxContent?.Elements().Where(IsTarget) ?? [];
        state.Stack.PushElementChildren(textParent);

        return svg;
    }

    /// <summary>
    /// Sizes are written in points with two decimals using invariant formatting, so a width of 72.5
    /// gives 72.50pt in every culture.
    /// </summary>
    private static void Inline(Inline e, IElement element)
    {
        if (e.Extent.WidthInPt() is { } width)
        {
            element.SetAttribute(PropertyNames.Width, FormattableString.Invariant($"{width:0.00}pt"));
        }

        if (e.Extent.HeightInPt() is { } height)
        {
            element.SetAttribute(PropertyNames.Height, FormattableString.Invariant($"{height:0.00}pt"));
        }
    }

    /// <summary>
    /// Simple positioning places the element absolutely at the anchor's own coordinates, converted
    /// to points like the size.
    /// </summary>
    private static void AnchorSimplePosition(Anchor e, IElement element)
    {
        if (e.Extent.WidthInPt() is { } width)
        {
            element.SetAttribute(PropertyNames.Width, FormattableString.Invariant($"{width:0.00}pt"));
        }

        if (e.Extent.HeightInPt() is { } height)
        {
            element.SetAttribute(PropertyNames.Height, FormattableString.Invariant($"{height:0.00}pt"));
        }

        element.SetAttribute(PropertyNames.Position, "absolute");

        if (e.SimplePosition.XInPt() is { } x)
        {
            element.SetAttribute(PropertyNames.Left, FormattableString.Invariant($"{x:0.00}pt"));
        }

        if (e.SimplePosition.YInPt() is { } y)
        {
            element.SetAttribute(PropertyNames.Top, FormattableString.Invariant($"{y:0.00}pt"));
        }
    }

    /// <summary>
    /// Positions an anchored element from its relative-from frames, alignments and offsets, writing
    /// a position scheme, one horizontal edge and one vertical edge as attributes.
    /// </summary>
    private static void AnchorPosition(Anchor e, IElement element)
    {
        // value: 0 Margin, 1 Page, 2 Column, 3 Character, 4 LeftMargin, 5 RightMargin, 6 InsideMargin, 7 OutsideMargin
        var horizontal = e.HorizontalPosition.RelativeFrom() ?? HorizontalRelativePositionValues.Character;
        // value: 0 Margin, 1 Page, 2 Paragraph, 3 Line ,  4 TopMargin, 5 BottomMargin, 6 InsideMargin, 7 OutsideMargin
        var vertical = e.VerticalPosition.RelativeFrom() ?? VerticalRelativePositionValues.Line;

        // The combined horizontal and vertical frames decide the positioning scheme: only a
        // page-relative result uses absolute, and run, paragraph, column and anything else stay
        // relative.
        var value = horizontal.CalcRelativePosition(vertical);
        {
            // The Anchor element position relatives Paragraph yThe default value is Paragraph.
            // If the wrapping is TopBottom, it does not allow a precise position relative to the Paragraph because the height is 0.
            // In this case, it relatives Run.

            // Step #1 and #2 in
            // https://interoperability.blob.core.windows.net/files/MS-OI29500/%5bMS-OI29500%5d.pdf#%5B%7B%22num%22%3A659%2C%22gen%22%3A0%7D%2C%7B%22name%22%3A%22XYZ%22%7D%2C56%2C430%2C0%5D

            switch (value)
            {
                case AbsoluteRelativePositionValues.Run:
                    element.SetAttribute(PropertyNames.Position, "relative");
                    break;
                case AbsoluteRelativePositionValues.Paragraph:
                    // The offset is relative to the Paragraph that contains the Anchor element.
                    element.SetAttribute(PropertyNames.Position, "relative");
                    break;
                case AbsoluteRelativePositionValues.Column:
                    // The offset is relative to the column containing the Anchor element; this is the next closest container of the Anchor that is a column.
                    // If there are no explicit columns specified on the current section (see §17.6.4), then the body of the text will be treated as one column.
                    element.SetAttribute(PropertyNames.Position, "relative");
                    break;
                case AbsoluteRelativePositionValues.Page:
                    // The offset is relative to the page margin along the specified axis (horizontal or vertical). 
                    element.SetAttribute(PropertyNames.Position, "absolute");
                    break;
                default:
                    element.SetAttribute(PropertyNames.Position, "relative");
                    break;
            }
        }

        // Without explicit alignment, left alignment is assumed and the offset is used, defaulting
        // to 0.
        var horizontalAlignment = e.HorizontalPosition?.HorizontalAlignment?.HorizontalAlignment() ??
                                  HorizontalPositionAlignment.Left;
        var horizontalOffset = e.HorizontalPosition?.PositionOffset?.LengthInPt() ?? 0;

        // Right-margin and outside-margin frames measure from the right edge; all other frames use
        // left.
        var horizontalProperty = horizontal switch
        {
            // Margin
            HorizontalRelativePositionValues.Margin => PropertyNames.Left,
            // Page
            HorizontalRelativePositionValues.Page => PropertyNames.Left,
            // Column
            HorizontalRelativePositionValues.Column => PropertyNames.Left,
            // Character
            HorizontalRelativePositionValues.Character => PropertyNames.Left,
            // LeftMargin
            HorizontalRelativePositionValues.LeftMargin => PropertyNames.Left,
            // RightMargin
            HorizontalRelativePositionValues.RightMargin => PropertyNames.Right,
            // InsideMargin
            HorizontalRelativePositionValues.InsideMargin => PropertyNames.Left,
            // OutsideMargin
            HorizontalRelativePositionValues.OutsideMargin => PropertyNames.Right,
            _ => PropertyNames.Left
        };

        // Inside and outside alignments pin the element to the edge with 0%, and other alignments
        // write the offset. Example: a RightMargin frame with a 12 pt offset and no alignment
        // gives right = 12.00pt.
        var left = horizontalAlignment switch
        {
            HorizontalPositionAlignment.Outside => "0%",
            HorizontalPositionAlignment.Inside => "0%",
            _ => FormattableString.Invariant($"{horizontalOffset:0.00}pt")
        };

        element.SetAttribute(horizontalProperty, left);

        var verticalAlignment = e.VerticalPosition?.VerticalAlignment?.VerticalAlignment() ??
                                VerticalPositionAlignment.Top;
        var verticalOffset = e.VerticalPosition?.PositionOffset?.LengthInPt() ?? 0;

        // Bottom-margin and inside-margin frames measure from the bottom and the rest from the
        // top; bottom or inside alignment likewise pins the element with 0%.
        var top = vertical switch
        {
            // Margin
            VerticalRelativePositionValues.Margin => PropertyNames.Top,
            // Page
            VerticalRelativePositionValues.Page => PropertyNames.Top,
            // Paragraph
            VerticalRelativePositionValues.Paragraph => PropertyNames.Top,
            // Line
            VerticalRelativePositionValues.Line => PropertyNames.Top,
            // TopMargin
            VerticalRelativePositionValues.TopMargin => PropertyNames.Top,
            // BottomMargin
            VerticalRelativePositionValues.BottomMargin => PropertyNames.Bottom,
            // InsideMargin
            VerticalRelativePositionValues.InsideMargin => PropertyNames.Bottom,
            // OutsideMargin
            VerticalRelativePositionValues.OutsideMargin => PropertyNames.Top,
            _ => PropertyNames.Top
        };

        var t = verticalAlignment switch
        {
            VerticalPositionAlignment.Bottom => "0%",
            VerticalPositionAlignment.Inside => "0%",
            _ => FormattableString.Invariant($"{verticalOffset:0.00}pt")
        };

        element.SetAttribute(top, t);
    }

    /// <summary>
    /// Returns the tr immediately before the current row among the table's direct tr children. It
    /// returns null for the first row, for a row that is not a direct child, or when no row or
    /// table is open.
    /// </summary>
    private static IElement? GetPrevTableRow(IElement position)
    {
        var curTableRow = position.Find(ElementRole.TableRow);
        var curTable = position.Find(ElementRole.Table);
        if (curTableRow is null || curTable is null)
        {
            return null;
        }

        IElement? prev = null;
        foreach (var tableRow in curTable.Children.Where(x => x.LocalName == TagNames.Tr))
        {
            if (tableRow == curTableRow)
            {
                break;
            }

            prev = tableRow;
        }

        return prev;
    }

    /// <summary>
    /// Expands a row into one entry per grid column by repeating each td ColumnSpan times, so
    /// column positions can be compared across rows; only td children count.
    /// </summary>
    private static List<IElement> GetTableRowMap(IElement tableRow)
    {
        var tableRows = tableRow.Children.Where(x => x.LocalName == TagNames.Td).ToArray();

        var tableRowMaps = new List<IElement>();
        foreach (var row in tableRows)
        {
            if (row is IHtmlTableCellElement tableCellElement)
            {
                for (var i = 0; i < tableCellElement.ColumnSpan; i += 1)
                {
                    tableRowMaps.Add(row);
                }
            }
            else
            {
                tableRowMaps.Add(row);
            }
        }

        return tableRowMaps;
    }
}
