/*
 * Reads table-row settings, revision markers and width or spacing values from WordprocessingML
 * elements into nullable plain values, and walks a document body to group or flatten its content.
 * Every value getter follows one rule: it returns null when the element or its attribute is
 * missing, and otherwise the converted value. GetBody finds the body; SectionPropertyMappings
 * groups the body's paragraphs and tables under the section properties that close them;
 * GetTopLevelItems flattens wrapper elements down to paragraphs and tables. The other helpers
 * build CSS name/value pairs for paragraphs and borders and map text and highlight colors through
 * ColorConverter.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.Docx.Converters;
using Cydevex.Documents.OpenXml;
using ConflictDeletion = DocumentFormat.OpenXml.Office2010.Word.ConflictDeletion;
using ConflictInsertion = DocumentFormat.OpenXml.Office2010.Word.ConflictInsertion;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Each Resolve method returns the first direct child of the requested type, or null when the
    /// properties object is null or has no such child. If a type appears more than once, the later
    /// copies are ignored.
    /// </summary>
    extension(TableRowProperties? properties)
    {
        public GridBefore? ResolveGridBefore()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<GridBefore>().FirstOrDefault();
        }

        public Hidden? ResolveHidden()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<Hidden>().FirstOrDefault();
        }

        public Inserted? ResolveInserted()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<Inserted>().FirstOrDefault();
        }

        public TableCellSpacing? ResolveTableCellSpacing()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<TableCellSpacing>().FirstOrDefault();
        }

        public TableHeader? ResolveTableHeader()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<TableHeader>().FirstOrDefault();
        }

        public TableJustification? ResolveTableJustification()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<TableJustification>().FirstOrDefault();
        }

        public TableRowHeight? ResolveTableRowHeight()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<TableRowHeight>().FirstOrDefault();
        }

        public WidthAfterTableRow? ResolveWidthAfterTableRow()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<WidthAfterTableRow>().FirstOrDefault();
        }

        public WidthBeforeTableRow? ResolveWidthBeforeTableRow()
        {
            if (properties is null)
            {
                return null;
            }
            return properties.Elements<WidthBeforeTableRow>().FirstOrDefault();
        }
    }

        /// <summary>
        /// Returns true only for val On and false for Off. It returns null when the element is
        /// missing and also when it has no val attribute.
        /// </summary>
        public static bool? CantSplit(this CantSplit? e)
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Val;
            if (value is not null && value.HasValue)
            {
                return value.Value == OnOffOnlyValues.On;
            }
            return null;
        }

        /// <summary>
        /// Passes the val string through unchanged. A missing element, a missing attribute or a
        /// null string all give null.
        /// </summary>
        public static string? ConditionalFormatStyle(this ConditionalFormatStyle? e)
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Val;
            if (value is not null && value.HasValue && value.Value is not null)
            {
                return e.Val.Value;
            }
            return null;
        }

        /// <summary>
        /// Conflict and revision markers are read by presence alone. A present element gives true
        /// and an absent one gives null, never false, so callers test for true rather than for
        /// false.
        /// </summary>
        public static bool? ConflictDeletion(this ConflictDeletion? e)
        {
            if (e is null)
            {
                return null;
            }
            return true;
        }

        public static bool? ConflictInsertion(this ConflictInsertion? e)
        {
            if (e is null)
            {
                return null;
            }
            return true;
        }

        public static bool? Deleted(this Deleted? e)
        {
            if (e is null)
            {
                return null;
            }
            return true;
        }

        /// <summary>
        /// Same pass-through rule as ConditionalFormatStyle: null unless the val string is present.
        /// </summary>
        public static string? DivId(this DivId? e)
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Val;
            if (value is not null && value.HasValue && value.Value is not null)
            {
                return e.Val.Value;
            }
            return null;
        }

        /// <summary>
        /// Returns the integer val unchanged. No range check is made, so a negative or zero count
        /// passes through as written.
        /// </summary>
        public static int? GridAfter(this GridAfter? e)
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Val;
            if (value is not null && value.HasValue)
            {
                return e.Val.Value;
            }
            return null;
        }

        public static int? GridBefore(this GridBefore? e)
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Val;
            if (value is not null && value.HasValue)
            {
                return e.Val.Value;
            }
            return null;
        }

        /// <summary>
        /// Converts the on/off val to a bool. An element with no val attribute gives null rather
        /// than a default.
        /// </summary>
        public static bool? Hidden(this Hidden? e)
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Val;
            if (value is not null && value.HasValue)
            {
                return e.Val.Value;
            }
            return null;
        }

        public static bool? Inserted(this Inserted? e)
        {
            if (e is null)
            {
                return null;
            }
            return true;
        }

    /// <summary>
    /// Cell spacing exposes its unit type and its width separately. The caller has to combine the
    /// two to understand the number.
    /// </summary>
    extension(TableCellSpacing? e)
    {
        public TableWidthUnitValues? Type()
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Type;
            if (value is not null && value.HasValue)
            {
                return e.Type.Value;
            }
            return null;
        }

        // The width is stored as a string and parsed with the current culture. For example "108"
        // gives 108.0, while a text that does not parse, such as "50%", gives null instead of
        // throwing.
        public double? Width()
        {
            if (e is null)
            {
                return null;
            }
            if (e.Width is null)
            {
                return null;
            }
            var value = e.Width;
            if (value is not null && value.HasValue)
            {
                if (!double.TryParse(e.Width.Value, out double result))
                {
                    return null;
                }
                return result;
            }
            return null;
        }
    }

        /// <summary>
        /// Uses the same On/Off rule as CantSplit: true only for On, and null when val is absent.
        /// </summary>
        public static bool? TableHeader(this TableHeader? e)
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Val;
            if (value is not null && value.HasValue)
            {
                return e.Val.Value == OnOffOnlyValues.On;
            }
            return null;
        }

        /// <summary>
        /// Returns the raw unsigned height value. The height rule from HeightType decides how it
        /// applies, so the two are read separately.
        /// </summary>
        public static uint? TableRowHeight(this TableRowHeight? e)
        {
            if (e is null)
            {
                return null;
            }
            var value = e.Val;
            if (value is not null && value.HasValue)
            {
                return e.Val.Value;
            }
            return null;
        }

        /// <summary>
        /// Returns the height rule enum, or null when the element or its hRule attribute is
        /// missing.
        /// </summary>
        public static HeightRuleValues? HeightType(this TableRowHeight? e)
        {
            if (e is null)
            {
                return null;
            }
            if (e.HeightType is null)
            {
                return null;
            }
            var value = e.HeightType;
            if (value is not null && value.HasValue)
            {
                return e.HeightType.Value;
            }
            return null;
        }

    /// <summary>
    /// Uses the same type and width reading as cell spacing, applied to the width after the row's
    /// last cell.
    /// </summary>
    extension(WidthAfterTableRow? e)
    {
        public TableWidthUnitValues? Type()
        {
            if (e is null)
            {
                return null;
            }
            if (e.Type is null)
            {
                return null;
            }
            var value = e.Type;
            if (value is not null && value.HasValue)
            {
                return e.Type.Value;
            }
            return null;
        }

        // Parses with the current culture. An unparsable width such as a percent string gives
        // null.
        public double? Width()
        {
            if (e is null)
            {
                return null;
            }
            if (e.Width is null)
            {
                return null;
            }
            var value = e.Width;
            if (value is not null && value.HasValue)
            {
                if (!double.TryParse(e.Width.Value, out double result))
                {
                    return null;
                }
                return result;
            }
            return null;
        }
    }

    /// <summary>
    /// Mirrors the width-after reader for the width before the row's first cell.
    /// </summary>
    extension(WidthBeforeTableRow? e)
    {
        public TableWidthUnitValues? Type()
        {
            if (e is null)
            {
                return null;
            }
            if (e.Type is null)
            {
                return null;
            }
            var value = e.Type;
            if (value is not null && value.HasValue)
            {
                return e.Type.Value;
            }
            return null;
        }

        public double? Width()
        {
            if (e is null)
            {
                return null;
            }
            if (e.Width is null)
            {
                return null;
            }
            var value = e.Width;
            if (value is not null && value.HasValue)
            {
                if (!double.TryParse(e.Width.Value, out double result))
                {
                    return null;
                }
                return result;
            }
            return null;
        }
    }

    extension(WordprocessingDocument document)
    {
        // Throws a plain Exception, carrying no message, when the document has no main part or
        // that part has no body. A caller that gets a result always gets a non-null Body.
        public Body GetBody()
        {
            var mainDocumentPart = document.MainDocumentPart;
            if (mainDocumentPart is null)
                throw new Exception();
            var body = mainDocumentPart.Document?.Body;
            if (body is null)
                throw new Exception();
            return body;
        }
    }

    extension(Body body)
    {
        // Walks the body depth-first with an explicit stack and collects paragraphs and tables
        // into a running list. Each SectionProperties the walk reaches closes the list and pairs
        // it with that section. A paragraph's own section properties are pushed right after the
        // paragraph is recorded, so they are popped next. That way the paragraph belongs to the
        // section it ends.
        public IEnumerable<(SectionProperties SectionProperties, OpenXmlElement[] Elements)> SectionPropertyMappings()
        {
            // Get all possible sections in order
            var buffer = new Stack<OpenXmlElement>();
            // The body is the only starting item. Its children are expanded by the Body case
            // below.
            buffer.Push(body);
            var mappingBuffer = new List<OpenXmlElement>();
            while (buffer.Count > 0)
            {
                var item = buffer.Pop();
                switch (item)
                {
                    case Body _:
                        {
                            // The stack pops the last child pushed first. The order that
                            // ReadChildrenReverse returns therefore sets the walk order, and a
                            // last-to-first list lets the first child pop next.
                            var children = ReadChildrenReverse(item);
                            foreach (var child in children)
                            {
                                buffer.Push(child);
                            }
                            break;
                        }
                    // Only AlternateContent and its Choice elements are opened. A Fallback
                    // element, like any type without a case here, is popped and dropped with all
                    // of its children. Every Choice is opened, not just one.
                    case AlternateContent:
                        {
                            var children = ReadChildrenReverse(item);
                            foreach (var child in children)
                            {
                                buffer.Push(child);
                            }
                            break;
                        }
                    case AlternateContentChoice:
                        {
                            var children = ReadChildrenReverse(item);
                            foreach (var child in children)
                            {
                                buffer.Push(child);
                            }
                            break;
                        }
                    case Paragraph paragraph:
                        {
                            mappingBuffer.Add(paragraph);
                            var sectionProperties = paragraph.ParagraphProperties?.SectionProperties;
                            if (sectionProperties is not null)
                            {
                                buffer.Push(sectionProperties);
                            }
                            break;
                        }
                    case Table table:
                        {
                            mappingBuffer.Add(table);
                            break;
                        }
                    case SectionProperties sectionProperties:
                        {
                            // The list is copied into a new array before it is cleared. Without
                            // the copy, every yielded tuple would share one buffer that is emptied
                            // and refilled later.
                            yield return (sectionProperties, [.. mappingBuffer]);
                            mappingBuffer.Clear();
                            break;
                        }
                }
            }
            // Elements left over after the last SectionProperties reached are paired with the
            // body's last direct SectionProperties child. If the body has none, Last throws
            // InvalidOperationException.
            if (mappingBuffer.Any())
            {
                var sectionProperties = body.Elements<SectionProperties>().Last();
                yield return (sectionProperties, [.. mappingBuffer]);
            }
        }
    }

    extension(Body body)
    {
        // Yields paragraphs and tables in walk order without looking inside them, so paragraphs
        // within table cells are not returned. Every other element is opened, including both the
        // Choice and the Fallback of AlternateContent.
        public IEnumerable<OpenXmlElement> GetTopLevelItems()
        {
            var stack = new Stack<OpenXmlElement>();
            stack.Push(body);
            while (stack.Count > 0)
            {
                var item = stack.Pop();
                switch (item)
                {
                    case Paragraph paragraph:
                        yield return paragraph;
                        break;
                    case Table table:
                        yield return table;
                        break;
                    default:
                        {
                            var children = ReadChildrenReverse(item);
                            foreach (var child in children)
                            {
                                stack.Push(child);
                            }
                            break;
                        }
                }
            }
        }
    }

    extension(WordprocessingDocument document)
    {
        // Returns a deferred query, so the document is read when it is enumerated, not when this
        // is called. Duplicate rubies are removed using DocxRuby's own equality. A document
        // without a main part gives an empty sequence.
        public IEnumerable<DocxRuby> ReadRubies()
        {
            var mainDocumentPart = document.MainDocumentPart;
            return mainDocumentPart is not null
                ? mainDocumentPart.Document.Descendants<Ruby>().Select(r => ReadRuby(r)).Distinct()
                : Enumerable.Empty<DocxRuby>();
        }
    }

    /// <summary>
    /// A specVanish element with no val, or with an empty val, counts as on. For example, a bare
    /// element gives true, while val false gives false.
    /// </summary>
    internal static bool IsSpecVanishOn(SpecVanish x)
    {
        if (x.Val == null)
            return true;
        if (!x.Val.HasValue)
            return true;
        return x.Val.Value;
    }

    /// <summary>
    /// Yields one group of CSS pairs for each paragraph feature, lazily and in a fixed order. The
    /// indentation group, which uses marginLeft, is yielded only when the paragraph's borders are
    /// not reported as Available.
    /// </summary>
    internal static IEnumerable<IEnumerable<KeyValuePair<string, string>>> EnumerateParagraphCss(Paragraph paragraph, double marginLeft)
    {
        var borders = paragraph.ResolveParagraphBorders();
        if (!Available(borders))
        {
            yield return paragraph.CssIndentation(marginLeft);
        }
        yield return paragraph.CssJustification();
        yield return paragraph.CssKeepLines();
        yield return paragraph.CssJustification();
        yield return paragraph.CssKinsoku();
        yield return paragraph.CssOutlineLevel();
        yield return paragraph.CssPageBreakBefore();
        yield return paragraph.CssShading();
        yield return paragraph.CssSpacingBetweenLines();
        yield return paragraph.CssTextAlignment();
        yield return paragraph.CssTextDirection();
        yield return paragraph.CssWidowControl();
        yield return paragraph.CssWordWrap();
        yield return paragraph.CssFontFamily();
    }

    /// <summary>
    /// For example, orientation "top" yields border-top-style, border-top-width, border-top-color
    /// and then padding-top, in that order. Any value the border helper returns as null is skipped.
    /// </summary>
    internal static IEnumerable<KeyValuePair<string, string>> CssBorderDeclarations(BorderType borderType, string orientation)
    {
        var style = borderType.CssBorderStyleValue();
        if (style is not null)
        {
            yield return new KeyValuePair<string, string>($"border-{orientation}-style", style);
        }
        var width = borderType.CssBorderSizeValue();
        if (width is not null)
        {
            yield return new KeyValuePair<string, string>($"border-{orientation}-width", width);
        }
        var color = borderType.CssBorderColorValue();
        if (color is not null)
        {
            yield return new KeyValuePair<string, string>($"border-{orientation}-color", color);
        }
        var padding = borderType.CssBorderSpaceValue();
        if (padding is not null)
        {
            yield return new KeyValuePair<string, string>($"padding-{orientation}", padding);
        }
    }

    /// <summary>
    /// Only the exact lowercase "auto" maps to the CSS system color windowtext. Any other string,
    /// including "AUTO", goes to ColorConverter.
    /// </summary>
    internal static string ConvertTextColor(string c)
    {
        if (c == "auto")
        {
            return "windowtext";
        }
        else
        {
            return ColorConverter.ConvertForeground(c);
        }
    }

    /// <summary>
    /// Delegates to ColorConverter's overload for the highlight enum. The result may be null, so
    /// callers must handle a missing color.
    /// </summary>
    internal static string? ConvertHighlightColor(HighlightColorValues c)
    {
        return ColorConverter.ConvertForeground(c);
    }
}
